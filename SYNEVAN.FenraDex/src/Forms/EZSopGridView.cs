/*
 * A WinForms user control with two read-only grid panels on tabs: one for 构图单 rows and one for
 * 待接管单 (task) rows. LoadData gives both grids the same server query parameters and loads them. It
 * then removes any tab whose grid has no rows, hides the parent when no tab is left, and selects
 * the SOP tab first. A checkbox edit in either grid is written into the row's "_XZ" column, and
 * CheckChanged is raised after a short delay. The getter methods read checked rows only from the
 * tab that is currently selected, so they depend on the selection LoadData made.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CAD;

namespace SYNEVAN.FenraDex.Forms {
    public class EZSopGridView : UserControl {

        /// <summary>
        /// A public delegate field rather than an event, so any caller can replace or invoke it.
        /// GridView_CellValueChanging invokes it with the grid panel whose cell changed as sender
        /// and the grid's event args.
        /// </summary>
        public EventHandler CheckChanged;

        // 当待接管单未设置时，是否弹出空白的告警
        private bool _ThrowOtherTaskEmpty = true;
        private System.ComponentModel.IContainer components = null;
        private TabControl tabControl1;
        private TabPage tabPageSOP;
        private TabPage tabPageTask;
        private EZGridViewPanel TaskGridCtr1;
        private EZGridViewPanel SOPGridCtr1;

        public EZSopGridView() {
            // InitProperties has to run here, before any property or method touches the tab pages
            // or grid panels, because every one of them is created there.
            _ThrowOtherTaskEmpty = true;
            components = null;
            InitProperties();
        }

        /// <summary>
        /// 构图gridView
        /// </summary>
        public EZGridViewPanel SOPGridCtr {
            // Returns the live panel instance, so changes a caller makes to it act directly on
            // this control's SOP grid.
            get { return SOPGridCtr1; }
        }
        /// <summary>
        /// 待接管单gridView
        /// </summary>
        public EZGridViewPanel TaskGridCtr {
            get { return TaskGridCtr1; }
        }

        /// <summary>
        /// 是否存在待接管单的选项卡
        /// </summary>
        public bool ExistsTaskGrid {
            get {
                // Stays true until LoadData removes the task page; a freshly constructed control
                // holds both pages.
                return tabControl1.TabPages.Contains(tabPageTask);
            }
        }

        /// <summary>
        /// 构图单信息数量，-1代表未设置构图单
        /// </summary>
        public int SopCount {
            get {
                // Counts rows in the underlying DataSource's first table, not rows in the grid
                // view. The view-based count used by LoadData can therefore differ when the
                // auto-filter row hides rows.
                if (SOPGridCtr1.DataSource == null) return -1;
                return SOPGridCtr1.DataSource.Tables[0].Rows.Count;
            }
        }

        /// <summary>
        /// 待接管单数量，-1代表未设置待接管单
        /// </summary>
        public int TasksCount {
            get {
                if (TaskGridCtr1.DataSource == null) return -1;
                return TaskGridCtr1.DataSource.Tables[0].Rows.Count;
            }
        }


        /// <summary>
        /// 当待接管单未设置时，是否弹出空白的告警
        /// </summary>
        public bool ThrowOtherTaskEmpty {
            // Read only inside LoadData, so it must be set before LoadData is called to have any
            // effect.
            get { return _ThrowOtherTaskEmpty; }
            set { _ThrowOtherTaskEmpty = value; }
        }

        /// <summary>
        /// 加载数据（从服务器端）
        /// </summary>
        /// <param name="sopDataid">构图单dataID</param>
        /// <param name="catalogid">构图单分类id</param>
        /// <param name="taskid">工单任务id</param>
        /// <param name="myNodeType">节点分类key</param>
        /// <param name="sopMustChecked">构图表是否必须选中，才能切换</param>
        /// <param name="flow_dataid">方案id</param>
        public void LoadData(string sopDataid, int catalogid, int taskid, string myNodeType, bool sopMustChecked, string flow_dataid) {
            // i and i2 hold the row counts of the SOP and task grids after loading; a grid that is
            // not loaded leaves its count at 0.
            int i = 0;
            int i2 = 0;
            // Both grids receive the same parameter table. An empty node type and a taskid of 0 or
            // less are sent as null, so taskid 15 becomes "15" while taskid 0 becomes null.
            GlobalParams g = new GlobalParams();
            g.Add("catalogid", catalogid);
            g.Add("mynodetype", string.IsNullOrEmpty(myNodeType) ? null : myNodeType);
            g.Add("navid", ProjectMenu.CurrentNavGuid);
            g.Add("taskid", taskid > 0 ? taskid.ToString() : null);
            g.Add("flowid", flow_dataid);
            if (!string.IsNullOrEmpty(sopDataid)) { /// 有选择过构图单
                // Multi-check mode is on only when the configured value equals "MULTICHECK"
                // exactly; the comparison is ordinal and case-sensitive.
                bool multiCheck = "MULTICHECK".Equals(BIMConfig.GetBIMValue("BIM_SOPGridMode"));
                SOPGridCtr1.DataID = sopDataid; ///改变datamodel会重绘
                SOPGridCtr1.IsReadOnly = true;
                SOPGridCtr1.SetPrjValues = true;
                SOPGridCtr1.ShowToolBar = false;
                SOPGridCtr1.ShowCheckedColumn = true;
                SOPGridCtr1.GlobalParams = g.Table;
                SOPGridCtr1.MultiCheck = multiCheck;
                SOPGridCtr1.DevGridView.OptionsView.ShowFooter = false;
                SOPGridCtr1.DevGridView.OptionsView.ShowAutoFilterRow = true;
                // Row multi-selection follows MultiCheck, so this has to come after MultiCheck is
                // assigned above.
                SOPGridCtr1.DevGridView.OptionsSelection.MultiSelect = SOPGridCtr1.MultiCheck;
                SOPGridCtr1.LoadingText = "正在加载 " + tabPageSOP.Text + " 列表";
                if (SOPGridCtr1.MultiCheck) {
                    SOPGridCtr1.ShowCheckBoxPanel();
                }
                // Each call to LoadData adds this handler again.
                SOPGridCtr1.DevGridView.CellValueChanging += GridView_CellValueChanging;
                SOPGridCtr1.LoadData(); ///调用服务器
                // Read right after the panel's LoadData returns, so i is the number of rows the
                // view shows at that moment.
                i = SOPGridCtr1.DevGridView.RowCount;
            } else { /// 无选择构图单
                // Without a sopDataid the SOP grid is never loaded and i stays 0.
                tabControl1.TabPages.Remove(tabPageSOP);
            }
            // The task grid is configured and loaded only when the data service reports a task
            // model; its DataID also comes from the data service.
            if (DataService.ExistsOtherTaskModel) {
                TaskGridCtr1.DataID = DataService.OtherTaskDataID; ///改变datamodel会重绘
                TaskGridCtr1.IsReadOnly = true;
                TaskGridCtr1.MultiCheck = false;
                TaskGridCtr1.SetPrjValues = true;
                TaskGridCtr1.ShowToolBar = false;
                TaskGridCtr1.ShowCheckedColumn = true;
                TaskGridCtr1.GlobalParams = g.Table;
                TaskGridCtr1.DevGridView.OptionsView.ShowFooter = false;
                TaskGridCtr1.DevGridView.OptionsView.ShowAutoFilterRow = true;
                TaskGridCtr1.DevGridView.OptionsSelection.MultiSelect = TaskGridCtr1.MultiCheck;
                TaskGridCtr1.LoadingText = "正在加载 " + tabPageTask.Text + " 列表";
                TaskGridCtr1.DevGridView.CellValueChanging += GridView_CellValueChanging;
                TaskGridCtr1.LoadData(); ///调用服务器
                i2 = TaskGridCtr1.DevGridView.RowCount;
                // An empty task grid throws only when ThrowOtherTaskEmpty is true and the
                // configuration does not suppress the alert. The throw skips the tab cleanup
                // below, so both pages can remain.
                if (i2 == 0 && ThrowOtherTaskEmpty && !BIMConfig.NotAlertOtherTaskEmptyError) {
                    throw new MsgException("工单任务（管线施工图）的合同信息未设置！");
                }
            }
            // When sopMustChecked is true, an empty SOP page is kept so it stays visible.
            if (i == 0 && !sopMustChecked) { ///SOP管理时允许未选状态
                tabControl1.TabPages.Remove(tabPageSOP);
            }
            // This also removes the task page when the task grid was never loaded, because i2 is
            // then still 0.
            if (i2 == 0) {
                tabControl1.TabPages.Remove(tabPageTask);
            }
            // It is the parent control that is hidden, not this control, and only when one is
            // attached.
            if (tabControl1.TabPages.Count == 0 && this.Parent != null) { ///无数据则不显示窗体
                this.Parent.Hide();
            }
            // The SOP page wins whenever it has rows: i=3, i2=5 selects SOP, while i=0, i2=5
            // selects the task page. If both counts are 0 and the SOP page was kept, the selection
            // is left unchanged.
            if (i > 0) { ///优先SOP分页
                tabControl1.SelectedTab = tabPageSOP;
            } else if (i2 > 0) {
                tabControl1.SelectedTab = tabPageTask;
            }
            Form form = this.FindForm();
            if (form != null) form.Activate();
        }

        /// <summary>
        /// Attached to CellValueChanging on both grid views. If CheckChanged has no subscriber it
        /// returns at once, and "_XZ" is not written.
        /// </summary>
        void GridView_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e) {
            if (CheckChanged != null) {
                // Any sender other than the SOP grid view is treated as the task grid.
                EZGridViewPanel gvp = sender == SOPGridCtr1.DevGridView ? SOPGridCtr1 : TaskGridCtr1;
                System.Data.DataRow r = gvp.DevGridView.GetDataRow(e.RowHandle);
                if (r != null) {
                    ///勾选结果是保存在自定义列中
                    r["_XZ"] = e.Value;
                    // The new value is stored in "_XZ" right away, but CheckChanged runs 200 ms
                    // later through CadApp.SetTimeout. It is invoked with the panel rather than
                    // the grid view as sender.
                    CadApp.SetTimeout(200, () => CheckChanged(gvp, e));
                }
            }
        }

        /// <summary>
        /// 获取当前选中的构图大类code
        /// 当选中SOP标记页时，以构图为准；当选中待接管单页时，以待接管为准
        /// </summary>
        /// <returns>当选中的构图单是构图时则返回构图大类code，否则返回null</returns>
        public string GetSheetClassCode() {
            // Only the first checked row is used. The result is null when nothing is checked, when
            // there is no data source, or when neither page is selected, for example after both
            // pages were removed.
            string sheetClassCode = null;
            if (tabControl1.SelectedTab == tabPageSOP) {
                if (SOPGridCtr1.DataSource != null) {
                    System.Data.DataRow[] checkedRows = SOPGridCtr1.GetCheckedRows();
                    // The SOP branch also returns null when the rows have no DSHEET_CLASS_CODE
                    // column; the task branch reads that column without this check.
                    if (checkedRows != null && checkedRows.Length > 0 && checkedRows[0].Table.Columns.Contains("DSHEET_CLASS_CODE")) {
                        sheetClassCode = checkedRows[0]["DSHEET_CLASS_CODE"].ToString();
                    }
                }
            }else if (tabControl1.SelectedTab == tabPageTask) {
                if (TaskGridCtr1.DataSource != null) {
                    System.Data.DataRow[] checkedRows = TaskGridCtr1.GetCheckedRows();
                    if (checkedRows != null && checkedRows.Length > 0) {
                        sheetClassCode = checkedRows[0]["DSHEET_CLASS_CODE"].ToString();
                    }
                }
            }
            return sheetClassCode;
        }

        /// <summary>
        /// 获取当前选中构图单的dataid，若未选中任何行返回空列表
        /// </summary>
        /// <param name="defaultEmpty">未选任何构图单的情况下，是否返回空字符串</param>
        /// <returns>构图单的dataid列表</returns>
        public List<string> GetSOPValues(bool defaultEmpty) {
            // Values come from each checked row's primary-key column as the SOP data model reports
            // it. While the task page is selected nothing is collected.
            List<string> values = new List<string>();
            if (tabControl1.SelectedTab == tabPageSOP) {
                if (SOPGridCtr1.DataSource != null) {
                    System.Data.DataRow[] checkedRows = SOPGridCtr1.GetCheckedRows();
                    if (checkedRows != null && checkedRows.Length > 0) {
                        foreach (System.Data.DataRow r in checkedRows) {
                            values.Add(r[SOPGridCtr1.DataModel.getPrimaryKey()].ToString());
                        }
                    }
                }
            }
            // With defaultEmpty, an empty selection yields a list with one empty string instead of
            // an empty list: rows keyed "a" and "b" give ["a","b"], and no rows give [""].
            if (values.Count == 0 && defaultEmpty) {
                values.Add(string.Empty);
            }
            return values;
        }

        /// <summary>
        /// 获取当前选中构图单的dataid，若未选中任何行返回空字符串
        /// </summary>
        /// <returns>构图单的dataid字符串，使用_分隔</returns>
        public string GetSOPValues() {
            // Same selection rules as the list overload, but the keys are joined with "_": rows
            // keyed "a" and "b" give "a_b", and no rows give "".
            System.Text.StringBuilder vs = new System.Text.StringBuilder();
            if (tabControl1.SelectedTab == tabPageSOP) {
                if (SOPGridCtr1.DataSource != null) {
                    System.Data.DataRow[] checkedRows = SOPGridCtr1.GetCheckedRows();
                    if (checkedRows != null && checkedRows.Length > 0) {
                        foreach (System.Data.DataRow r in checkedRows) {
                            if (vs.Length > 0) vs.Append("_");
                            vs.Append(r[SOPGridCtr1.DataModel.getPrimaryKey()].ToString());
                        }
                    }
                }
            }
            return vs.ToString();
        }

        /// <summary>
        /// 获取当前选中构图单的名称列表，以_分隔，若未选中任何行返回空字符串
        /// </summary>
        /// <returns>构图单的名称列表，使用_分隔</returns>
        public string GetSOPNames() {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            if (tabControl1.SelectedTab == tabPageSOP) {
                if (SOPGridCtr1.DataSource != null) {
                    System.Data.DataRow[] checkedRows = SOPGridCtr1.GetCheckedRows();
                    if (checkedRows != null && checkedRows.Length > 0) {
                        foreach (System.Data.DataRow r in checkedRows) {
                            if (result.Length > 0) result.Append("_");
                            // The name is read from the field bound to the third grid column,
                            // index 2, so the result depends on the column order the data model
                            // produces. Rows named "X" and "Y" give "X_Y".
                            result.Append(r[SOPGridCtr1.DevGridView.Columns[2].FieldName].ToString());
                        }
                    }
                }
            }
            return result.ToString();
        }

        protected override void Dispose(bool disposing) {
            // components is disposed only when Dispose is called from managed code and a container
            // exists; base.Dispose then releases the child controls.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codes that are automatically generated by the VS Form Design program

        /// <summary>
        /// Initialization the universal components, do not modify its contents with the Form Editor.
        /// </summary>
        private void InitProperties() {
            // Builds one tab control with two pages, each holding a grid panel docked to fill it.
            // Both panels start with no DataID, no global parameters and no checked column, and
            // LoadData overrides these.
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageSOP = new System.Windows.Forms.TabPage();
            this.SOPGridCtr1 = new EZGridViewPanel();
            this.tabPageTask = new System.Windows.Forms.TabPage();
            this.TaskGridCtr1 = new EZGridViewPanel();
            this.tabControl1.SuspendLayout();
            this.tabPageSOP.SuspendLayout();
            this.tabPageTask.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageSOP);
            // The page order set here, SOP first, is the order LoadData later removes pages from.
            this.tabControl1.Controls.Add(this.tabPageTask);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(600, 400);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageSOP
            // 
            this.tabPageSOP.Controls.Add(this.SOPGridCtr1);
            this.tabPageSOP.Location = new System.Drawing.Point(4, 22);
            this.tabPageSOP.Name = "tabPageSOP";
            this.tabPageSOP.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSOP.Size = new System.Drawing.Size(592, 374);
            this.tabPageSOP.TabIndex = 0;
            // This tab text is also used in the SOP grid's loading message in LoadData.
            this.tabPageSOP.Text = "构图单";
            this.tabPageSOP.UseVisualStyleBackColor = true;
            // 
            // SOPGridCtr
            // 
            this.SOPGridCtr1.AllFields = true;
            this.SOPGridCtr1.AllowEdit = false;
            this.SOPGridCtr1.ColumnMinWidth = 100;
            this.SOPGridCtr1.ColumnRoles = null;
            this.SOPGridCtr1.DataFilter = null;
            this.SOPGridCtr1.DataFormLink = false;
            this.SOPGridCtr1.DataID = null;
            this.SOPGridCtr1.DeleteHandler = null;
            this.SOPGridCtr1.DetailModel = null;
            this.SOPGridCtr1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SOPGridCtr1.FKField = null;
            this.SOPGridCtr1.FKValue = null;
            this.SOPGridCtr1.GlobalParams = null;
            this.SOPGridCtr1.IsAttachment = false;
            this.SOPGridCtr1.IsReadOnly = true;
            this.SOPGridCtr1.Location = new System.Drawing.Point(3, 3);
            this.SOPGridCtr1.MultiCheck = false;
            // The panel's Name differs from its field name; code that looks controls up by name
            // must use "SOPGridCtr".
            this.SOPGridCtr1.Name = "SOPGridCtr";
            this.SOPGridCtr1.PDataID = null;
            this.SOPGridCtr1.PKeyValue = null;
            this.SOPGridCtr1.PRow = null;
            this.SOPGridCtr1.SetPrjValues = false;
            this.SOPGridCtr1.ShowCheckedColumn = false;
            this.SOPGridCtr1.ShowDeleteColumn = false;
            this.SOPGridCtr1.ShowEditor = true;
            this.SOPGridCtr1.ShowIndex = false;
            this.SOPGridCtr1.ShowPermBtns = true;
            this.SOPGridCtr1.ShowToolBar = false;
            this.SOPGridCtr1.Size = new System.Drawing.Size(586, 368);
            this.SOPGridCtr1.TabIndex = 2;
            this.SOPGridCtr1.TableRoles = null;
            this.SOPGridCtr1.WorkitemRow = null;
            // 
            // tabPageTask
            // 
            this.tabPageTask.Controls.Add(this.TaskGridCtr1);
            this.tabPageTask.Location = new System.Drawing.Point(4, 22);
            this.tabPageTask.Name = "tabPageTask";
            this.tabPageTask.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTask.Size = new System.Drawing.Size(592, 374);
            this.tabPageTask.TabIndex = 1;
            // This tab text is also used in the task grid's loading message in LoadData.
            this.tabPageTask.Text = "管线施工图";
            this.tabPageTask.UseVisualStyleBackColor = true;
            // 
            // TaskGridCtr
            // 
            this.TaskGridCtr1.AllFields = true;
            this.TaskGridCtr1.AllowEdit = false;
            this.TaskGridCtr1.ColumnMinWidth = 100;
            this.TaskGridCtr1.ColumnRoles = null;
            this.TaskGridCtr1.DataFilter = null;
            this.TaskGridCtr1.DataFormLink = false;
            this.TaskGridCtr1.DataID = null;
            this.TaskGridCtr1.DeleteHandler = null;
            this.TaskGridCtr1.DetailModel = null;
            this.TaskGridCtr1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TaskGridCtr1.FKField = null;
            this.TaskGridCtr1.FKValue = null;
            this.TaskGridCtr1.GlobalParams = null;
            this.TaskGridCtr1.IsAttachment = false;
            this.TaskGridCtr1.IsReadOnly = true;
            this.TaskGridCtr1.Location = new System.Drawing.Point(3, 3);
            this.TaskGridCtr1.MultiCheck = false;
            // As with the SOP panel, a lookup by name must use "TaskGridCtr", not the field name.
            this.TaskGridCtr1.Name = "TaskGridCtr";
            this.TaskGridCtr1.PDataID = null;
            this.TaskGridCtr1.PKeyValue = null;
            this.TaskGridCtr1.PRow = null;
            this.TaskGridCtr1.SetPrjValues = false;
            this.TaskGridCtr1.ShowCheckedColumn = false;
            this.TaskGridCtr1.ShowDeleteColumn = false;
            this.TaskGridCtr1.ShowEditor = true;
            this.TaskGridCtr1.ShowIndex = false;
            this.TaskGridCtr1.ShowPermBtns = true;
            this.TaskGridCtr1.ShowToolBar = false;
            this.TaskGridCtr1.Size = new System.Drawing.Size(586, 368);
            this.TaskGridCtr1.TabIndex = 1;
            this.TaskGridCtr1.TableRoles = null;
            this.TaskGridCtr1.WorkitemRow = null;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // The tab control is the only child of this user control and fills it, so hiding or
            // removing pages is what the user sees change.
            this.Controls.Add(this.tabControl1);
            this.Name = "Form1";
            this.Size = new System.Drawing.Size(600, 400);
            this.tabControl1.ResumeLayout(false);
            this.tabPageSOP.ResumeLayout(false);
            this.tabPageTask.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
