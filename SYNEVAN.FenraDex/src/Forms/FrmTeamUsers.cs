/*
 * Lists and edits the members assigned to one work item in a grid panel that loads its rows from a
 * fixed data definition, with the work item id passed as a global parameter. The constructor
 * derives that id from a tree node, and the caller then runs LoadData, which reads the task,
 * team-user and project rows, decides whether the current user may edit, and then configures and
 * loads the grid. Column hooks reshape the grid while its columns are created. In the base
 * version, cell hooks put plus and minus buttons on the role cell of internal rows so a row can be
 * cloned or deleted in place. Add and delete go through the grid and the data service, and save
 * refreshes the tree node's team users.
 */
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// Holds a per-work-item state that LoadData fills and that the button handlers and grid hooks
    /// read afterwards.
    /// </summary>
    public class FrmTeamUsers : BaseForm
    {
        /// <summary>
        /// Set from the tree node in the constructor. It is the grid's Workitem_id parameter and is
        /// also passed to the row lookup, the default-user check and the publish call.
        /// </summary>
        private int nWorkitemID;
        //当前专业任务记录。
        private DataRow drTask;
        
        /// <summary>
        /// Filled together with drTask by Fun_ReadFenraDexTable. When it is null, CheckCanModify
        /// returns false, and btnAdd_Click reads Nextworkitem_id from it.
        /// </summary>
        private DataRow drTeamUsersRow;
        /// <summary>
        /// Looked up only when drTeamUsersRow exists. Its Author column grants edit rights in
        /// CheckCanModify.
        /// </summary>
        private DataRow drProject;
        /// <summary>
        /// Computed once in LoadData. It drives the grid's read-only state, per-row editability on
        /// focus change, and column AllowEdit.
        /// </summary>
        private bool bCanMofidy;
        /// <summary>
        /// Becomes true only after SaveData succeeds in btnOK_Click, and is exposed through
        /// IsSaved.
        /// </summary>
        private bool bSaved;
        /// <summary>
        /// The node passed to the constructor. After a save, its Tag is cast to DesignNodeTag to
        /// refresh team users.
        /// </summary>
        private System.Windows.Forms.TreeNode tnWorkitem;
        public bool IsSaved
        {
            get { return bSaved; }
        }
        /// <summary>
        /// Holds the same text that LoadData assigns to gridView.DataID.
        /// </summary>
        internal const string c_dataid = "1a0aafd3-2212-4e4b-9d7f-c53177fc1887";
        private IContainer components;
        private EZGridViewPanel gridView;
        private Panel panelBoard;
        private Button bt_edit;
        private Button bt_delete;
        private Button bt_add;
        private Panel panelButtons;
        private Button bt_cancel;
        private Button bt_ok;

        /// <summary>
        /// Must be called after construction. The order matters: rows are read before rights are
        /// checked, and hooks are attached before the grid loads.
        /// </summary>
        public void LoadData()
        {
            #region 读配色表单
            // Must run first, because CheckCanModify reads drTeamUsersRow and drProject, which are
            // filled here.
            Fun_ReadFenraDexTable();
            #endregion

            bCanMofidy = CheckCanModify();
            // Without edit rights, both button strips are hidden, so add, delete and save are
            // unreachable.
            if (!bCanMofidy)
            {
                panelBoard.Hide();
                panelButtons.Hide();
            }

            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("Workitem_id", nWorkitemID);

            gridView.IsReadOnly = !bCanMofidy;
            gridView.ShowToolBar = false;
            gridView.ShowDeleteColumn = false;
            gridView.ShowCheckedColumn = false;

            gridView.DataID = "1a0aafd3-2212-4e4b-9d7f-c53177fc1887";
            gridView.GlobalParams = builder.GlobalParams;
            gridView.DevGridView.FocusedRowChanged += gridView_FocusedRowChanged;
            gridView.ColumnMinWidth = 75;
            // These hooks are attached before gridView.LoadData because column creation happens
            // during that call.
            gridView.BeforeCreateColumns += OnBeforeCreateColumns;
            gridView.AfterCreateColumns += OnAfterCreateColumns;
            gridView.LoadData();
            // In the base version, an empty member list makes BaseVersionUtility create default
            // users for this project and work item. The grid is then reloaded so those users
            // appear.
            if (BIMConfig.IsFenraDexBaseVersion && gridView.DataSource != null
                && gridView.DataSource.Tables.Count > 0 && gridView.DataSource.Tables[0].Rows.Count == 0)
            {
                BaseVersionUtility.CheckSpecDefaultUsers(WebService.s_Proj_id, nWorkitemID);
                gridView.LoadData();

            }

            //配色系统版本：如果内部人员的成员角色为空，则将其更新为 成员
            if (BIMConfig.IsFenraDexBaseVersion && gridView.DataSource != null
                && gridView.DataSource.Tables.Count > 0)
            {
                // Any row with a non-empty User_Type and an empty role gets the role "成员". The
                // AcceptChanges call at the end of LoadData marks these edits as unchanged, so
                // they are shown but not pending.
                foreach (DataRow row in gridView.DataSource.Tables[0].Rows)
                {
                    if (row["User_Role"].ToString().Length == 0 && row["User_Type"].ToString().Length > 0)
                    {
                        row["User_Role"] = "成员";
                    }
                }

            }

            if (BIMConfig.IsFenraDexBaseVersion)
            {
                gridView.DevGridView.CustomDrawCell += OnCustomDrawCell;
                gridView.DevGridView.CustomRowCellEditForEditing += OnCustomRowCellEditForEditing;
                // The save hook receives an object array whose first item, when set, is the
                // DataSet about to be saved. Its rows are adjusted here before the save proceeds.
                gridView.BeforeSave = (object state) =>
                {
                    object[] args = state as object[];
                    if (args[0] != null)
                    {
                        DataSet ds = args[0] as DataSet;
                        foreach (DataRow saveRow in ds.Tables[0].Rows)
                        {
                            if (saveRow[""].ToString() == "" || saveRow[""].ToString().Length == 0)
                            {
                                saveRow[""] = DBNull.Value;
                            }
                        }
                    }
                };
                // Builds the role-cell buttons for the row focused after loading.
                ShowButtonInDic();
            }


            // Commits everything loaded or adjusted above, so the grid starts with no pending
            // changes.
            gridView.DataSource.AcceptChanges();
            gridView.DevGridView.Focus();
        }


        /// <summary>
        /// 在编辑前，根据字典表，自动显示下一行的记录。
        /// </summary>
        private void ShowButtonInDic()
        {
            //先移除所有额外的按钮，然后再根据字典的定义，再增加按钮。
            //同时，第一个列的按钮替换上【+】和【-】
            int nBtCount = 1;//内置按钮
            // The column's repository editor is shared by every cell in the role column. That is
            // why the buttons are rebuilt for the focused row each time this runs.
            DevExpress.XtraGrid.Columns.GridColumn gridUserRoleCol = gridView.DevGridView.Columns["User_Role"];
            if(gridUserRoleCol != null && gridUserRoleCol.ColumnEdit != null)
            {
                //获取当前选上的记录：要在符合条件的情况下，才进行增加按钮的操作。
                System.Data.DataRow curSelRow = gridView.DevGridView.GetDataRow(gridView.DevGridView.FocusedRowHandle);

                DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit btnEdit = gridUserRoleCol.ColumnEdit as DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit;
                //先移除掉其他按钮
                while(btnEdit.Buttons.Count > nBtCount)
                {
                    btnEdit.Buttons.RemoveAt(btnEdit.Buttons.Count - 1);
                }
                if (btnEdit.Buttons.Count >= 1)
                {
                    btnEdit.Buttons[0].ToolTip = "双击输入角色";
                }

                // Only 【内部】 rows get extra buttons. The Tag carries the focused row so the click
                // handler knows which row to clone or delete.
                if (curSelRow != null && curSelRow["User_Type"].ToString() == "【内部】")
                {
                    //新增按钮
                    DevExpress.XtraEditors.Controls.EditorButton editBtn = new DevExpress.XtraEditors.Controls.EditorButton();
                    editBtn.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Plus;
                    editBtn.ToolTip = "增加";
                    editBtn.Tag = curSelRow;
                    btnEdit.Buttons.Add(editBtn);

                    //删除按钮：除了内部用户以外，不能有其他内部用户
                    System.Collections.Generic.List<DataRow> gridRows = GettheDataRows(curSelRow.Table, "【内部】");

                    // The minus button appears only when at least two live 【内部】 rows with a role
                    // other than XTAdmin exist. For example, with one such row it cannot be
                    // deleted from here.
                    if (gridRows.Count >= 2)
                    {
                        editBtn = new DevExpress.XtraEditors.Controls.EditorButton();
                        editBtn.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Minus;
                        editBtn.ToolTip = "删除";
                        editBtn.Tag = curSelRow;
                        btnEdit.Buttons.Add(editBtn);
                    }

                    //在编辑之前，为按钮增加处理过程：
                    btnEdit.ButtonClick -= CustomRowCellButtonClick;
                    // Removing the handler before adding it keeps a single subscription, however
                    // often the buttons are rebuilt.
                    btnEdit.ButtonClick += CustomRowCellButtonClick;

                }

            }
        }

        /// <summary>
        /// 根据当前记录，克隆一条新记录
        /// </summary>
        /// <param name="curDr"></param>
        /// <returns></returns>
        private DataRow NewRowFromCurRow(DataRow curDr)
        {
            // The index is taken before the insert so the clone lands directly below its source
            // row.
            int nIndex = curDr.Table.Rows.IndexOf(curDr);
            System.Data.DataRow newDR = curDr.Table.NewRow();

            foreach (System.Data.DataColumn col in curDr.Table.Columns)
            {
                // Every column value is copied first. Workload, cost, description and role are
                // then cleared, so the clone keeps the remaining values.
                newDR[col.ColumnName] = curDr[col.ColumnName];
            }
            newDR["User_Workload"] = DBNull.Value;
            newDR["User_Wkcost"] = DBNull.Value;
            newDR["Description"] = DBNull.Value;
            newDR["User_Role"] = "";

            curDr.Table.Rows.InsertAt(newDR, nIndex + 1);

            //对记录进行排序:
            int nID = 1;
            // Renumbers Orderid from 1 over the live rows in table order. For example, the rows A,
            // clone, deleted B, C get A=1, clone=2, C=3.
            foreach(DataRow dr in curDr.Table.Rows)
            {
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached)
                {
                    continue;
                }

                dr["Orderid"] = nID;
                nID++;
            }

            return newDR;
        }
        /// <summary>
        /// 对表单中的按钮处理过程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomRowCellButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // The row is the one stored in the button's Tag by ShowButtonInDic. Buttons are told
            // apart by Kind: Plus clones, Minus deletes, and any other kind does nothing here.
            System.Data.DataRow curRow = e.Button.Tag as System.Data.DataRow;

            if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Plus)
            {
                //做一个克隆，然后插入列表。
                System.Data.DataRow newRow = NewRowFromCurRow(curRow);
                if (newRow != null)
                {
                    //需要对输入的结果进行保存，
                    gridView.PopupDicGridViewSetValue(newRow, "User_Role");

                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gridViewTmp = gridView.DevGridView;
                    
                    //滚动到下一行的位置
                    gridViewTmp.FocusedRowHandle = gridViewTmp.FocusedRowHandle + 1;
                    // Rebuilds the buttons for the clone, which is now the focused row.
                    ShowButtonInDic();
                }
            }
            else if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Minus)
            {
                DialogResult dr = BIMHelper.ShowQuestion("您确认要删除此成员吗？", MessageBoxButtons.OKCancel);
                if (dr == DialogResult.OK)
                {
                    // The row is only marked Deleted here. The removal stays pending until the
                    // next save, unlike btnDelete_Click, which deletes on the server at once.
                    curRow.Delete();
                    ShowButtonInDic();
                }
            }

        }
        /// <summary>
        /// 获取指定行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strUserType"></param>
        /// <returns></returns>
        private List<DataRow> GettheDataRows(DataTable dt, string strUserType)
        {
            // Collects live rows of the given User_Type whose role is not XTAdmin. Deleted rows
            // are skipped so the count matches what the grid shows.
            List<DataRow> gridRows = new List<DataRow>();

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached)
                {
                    continue;
                }

                if (dr["User_Type"].ToString() == strUserType && dr["User_Role"].ToString() != "XTAdmin")
                {
                    gridRows.Add(dr);
                }
            }

            return gridRows;
        }

        private void gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Negative handles do not map to a data row, so they are ignored.
            if (e.FocusedRowHandle >= 0)
            {
                // Editability is switched for the whole view on each focus change. 【业主】 rows
                // become read-only, and other rows are editable only when bCanMofidy is set.
                DataRow curRow = gridView.DevGridView.GetDataRow(e.FocusedRowHandle);
                ((DevExpress.XtraGrid.Views.Grid.GridView)gridView.DevGridView).OptionsBehavior.Editable =
                  curRow["User_Type"].ToString() != "【业主】" && bCanMofidy;
            }
        }

        private bool CheckCanModify()
        {
            // Editing is allowed when the current user is the project's Author, or is the team
            // row's responsible user when that column exists. With no team row, the answer is
            // false.
            if (drTeamUsersRow != null)
            {
                return drProject["Author"].ToString() == WebService.s_UserID
                     || (drTeamUsersRow.Table.Columns.Contains("responsible") && drTeamUsersRow["responsible"].ToString() == WebService.s_UserID);
            }
            return false;
        }

        /// <summary>
        /// 增加用户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            {
                try
                {
                    string msg = null;
                    Dictionary<string, object> dicValue = new Dictionary<string, object>();
                    // These are the seed values for the new row: the next work item id and the
                    // project id. The department is added only when drTask's TeamUsers_oriInvalid
                    // reads "False".
                    dicValue["nextworkitem_id"] = drTeamUsersRow["Nextworkitem_id"];
                    dicValue["Proj_id"] = WebService.s_Proj_id;

                    //将部门设置为当前人的部门
                    if (drTask["TeamUsers_oriInvalid"].ToString() == "False")
                    {
                        dicValue["User_dept"] = drTask["TeamUsers_Dept"].ToString();
                    }

                    bool flag = gridView.NewRow2(dicValue, out msg);

                    if (flag)
                    {
                        System.Data.DataTable dt = gridView.DataSource.Tables[0];
                        // The last row of the table is taken as the one NewRow2 just added.
                        System.Data.DataRow newRow = dt.Rows[dt.Rows.Count - 1];

                        // Tries to fill workload and cost for the new row from the task's
                        // settings.
                        SetLoadData(newRow);

                    }
                    else
                    {
                        BIMHelper.ShowMessage(msg);
                    }
                }

                catch (Exception ee)
                {
                    // Failures are logged and reported, and the grid is left as it was.
                    Log.Write(ee);
                    BIMHelper.ShowMessage("添加参与人员操作失败");
                }
            }
            return;
        }
        /// <summary>
        /// 删除选中的记录。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            {
                try
                {
                    string msg = null;
                    int nCurRowHandle = gridView.DevGridView.FocusedRowHandle;
                    System.Data.DataRow row = gridView.DevGridView.GetDataRow(nCurRowHandle);
                    if (row != null)
                    {
                        //不能删除【业主】
                        if (row["User_Type"].ToString() == "【业主】")
                        {
                            BIMHelper.ShowMessage("不能删除业主");
                            return;
                        }

                        DialogResult dr = BIMHelper.ShowQuestion("您确认要删除此成员吗？", MessageBoxButtons.OKCancel);
                        if (dr == DialogResult.OK)
                        {
                            string id = row[gridView.KeyField].ToString();
                            // A row with no key value exists only locally. It is deleted and
                            // accepted, so the next save does not try to delete it on the server.
                            if (string.IsNullOrEmpty(id))
                            {
                                //为空，直接删除即可
                                row.Delete();
                                row.AcceptChanges();
                            }
                            else
                            {
                                // A saved row is deleted on the server first. The local row is
                                // removed only if that succeeds, and the team is then republished.
                                bool flag = DataService.DeleteDataView("Worktask_User", id, out msg);
                                if (flag)
                                {
                                    row.Delete();
                                    row.AcceptChanges();
                                    //保存时同步更改任务表
                                    DoPublish();
                                }
                                else
                                {
                                    BIMHelper.ShowMessage(msg);
                                }
                            }


                        }
                    }
                }
                catch (Exception ee)
                {
                    Log.Write(ee);
                    BIMHelper.ShowMessage("删除操作失败");
                }
            }

            return;
        }
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            {
                try
                {
                    string msg = null;
                    // On success, bSaved is set and the tree node's team users are refreshed
                    // before the message is shown.
                    bool flag = gridView.SaveData(out msg);
                    if (flag)
                    {
                        bSaved = true;
                        BIMDesignPanel.DesignNodeTag nodetag = tnWorkitem.Tag as BIMDesignPanel.DesignNodeTag;
                        nodetag.RefreshTeamUsers();

                        // The base version does not publish after saving; other versions republish
                        // the team.
                        if (BIMConfig.IsFenraDexBaseVersion)
                        {
                        }
                        else
                        {
                            DoPublish();
                        }

                        BIMHelper.ShowMessage("你已保存项目成员的信息");
                    }
                    else
                    {
                        BIMHelper.ShowMessage(msg);
                    }
                }
                catch (Exception ee)
                {
                    Log.Write(ee);
                    BIMHelper.ShowMessage("保存参与人员信息操作失败");
                }
            }
            return;

        }
        private void Fun_ReadFenraDexTable()
        {
            // Both out rows may come back null. The project is looked up only through the team
            // row's Proj_id.
            DataUtility.GetTaskAndTeamUserRow(WebService.s_Proj_id, nWorkitemID, out drTask, out drTeamUsersRow);

            if (drTeamUsersRow != null)
            {
                drProject = DataUtility.GetProjectRow(drTeamUsersRow["Proj_id"].ToString());
            }
        }

        private bool DoPublish()
        {
            // Returns the publish result, which btnOK_Click and btnDelete_Click do not check.
            return DataUtility.PublishTeamUsers(WebService.s_Proj_id, nWorkitemID);
        }

        //配色软件：对新增行根据工作内容，尝试反填人员的角色以及家中通里的专业工作量计划、成本等。
        private void SetLoadData(DataRow drNewLine)
        {
            // Workitem_taxis_para is read as an integer. A missing column, an empty value, or a
            // result of 0 or less leaves the row untouched.
            int nVal = 0;
            if (drTask != null && drTask.Table.Columns.Contains("Workitem_taxis_para") && drTask["Workitem_taxis_para"].ToString().Length > 0)
            {
                nVal = System.Convert.ToInt32(drTask["Workitem_taxis_para"]);
            }
            if(nVal <=0)
            {
                return;
            }
            string sGZNR = drNewLine["Workitem_name"].ToString();
            // Looks up role data for that value and the new row's Workitem_name. The first match
            // supplies DIC_Value as workload and DIC_valclass as cost.
            System.Data.DataTable dtNew = DataUtility.GetProjModelObsRoles(nVal, sGZNR);
            
            if (dtNew.Rows.Count > 0)
            {
                // The columns are added if the table lacks them, so the assignments below cannot
                // fail on a missing column.
                if(!drNewLine.Table.Columns.Contains("User_Workload"))
                {
                    drNewLine.Table.Columns.Add("User_Workload");
                }
                if (!drNewLine.Table.Columns.Contains("User_Wkcost"))
                {
                    drNewLine.Table.Columns.Add("User_Wkcost");
                }
                drNewLine["User_Workload"] = dtNew.Rows[0]["DIC_Value"];
                drNewLine["User_Wkcost"] = dtNew.Rows[0]["DIC_valclass"];
            }

        }


        private void btnSave_Click(object sender, EventArgs e)
        {
            // The bottom save button reuses the top save handler.
            btnOK_Click(sender, e);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        public FrmTeamUsers(System.Windows.Forms.TreeNode workitemNode)
        {
            // Controls must exist before LoadData touches them. LoadData is not called here, so
            // the caller must invoke it.
            InitializeComponent();
            tnWorkitem = workitemNode;
            nWorkitemID = BIMHelper.GetTaskId(workitemNode);
        }

        /// <summary>
        /// Several of these grid defaults are overridden in LoadData, including ColumnMinWidth (100
        /// becomes 75) and ShowToolBar. panelButtons starts hidden, and the two save buttons both
        /// end in btnOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTeamUsers));
            this.gridView = new EZGridViewPanel();
            this.panelBoard = new Panel();
            this.bt_edit = new Button();
            this.bt_delete = new Button();
            this.bt_add = new Button();
            this.panelButtons = new Panel();
            this.bt_cancel = new Button();
            this.bt_ok = new Button();
            this.panelBoard.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridView
            // 
            this.gridView.AllFields = true;
            this.gridView.AllowEdit = false;
            this.gridView.ColumnMinWidth = 100;
            this.gridView.ColumnRoles = null;
            this.gridView.DataFilter = null;
            this.gridView.DataFormLink = false;
            this.gridView.DataID = null;
            this.gridView.DeleteHandler = null;
            this.gridView.DetailModel = null;
            this.gridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridView.FKField = null;
            this.gridView.FKValue = null;
            this.gridView.GlobalParams = null;
            this.gridView.IsAttachment = false;
            this.gridView.IsDistinctKeyValue = false;
            this.gridView.IsReadOnly = true;
            this.gridView.LoadingText = "数据加载中……";
            this.gridView.Location = new System.Drawing.Point(0, 60);
            this.gridView.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.gridView.MultiCheck = false;
            this.gridView.Name = "gridView";
            this.gridView.Padding = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.gridView.PDataID = null;
            this.gridView.PKeyValue = null;
            this.gridView.PRow = null;
            this.gridView.ReplaceWhere = false;
            this.gridView.SetPrjValues = false;
            this.gridView.ShowCheckedColumn = false;
            this.gridView.ShowDeleteColumn = false;
            this.gridView.ShowEditor = true;
            this.gridView.ShowIndex = false;
            this.gridView.ShowPermBtns = true;
            this.gridView.ShowToolBar = true;
            this.gridView.Size = new System.Drawing.Size(966, 512);
            this.gridView.TabIndex = 1;
            this.gridView.TableRoles = null;
            this.gridView.WorkitemRow = null;
            // 
            // panelBoard
            // 
            this.panelBoard.Controls.Add(this.bt_edit);
            this.panelBoard.Controls.Add(this.bt_delete);
            this.panelBoard.Controls.Add(this.bt_add);
            this.panelBoard.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelBoard.Location = new System.Drawing.Point(0, 0);
            this.panelBoard.Margin = new System.Windows.Forms.Padding(4);
            this.panelBoard.Name = "panelBoard";
            this.panelBoard.Size = new System.Drawing.Size(966, 60);
            this.panelBoard.TabIndex = 0;
            // 
            // bt_edit
            // 
            this.bt_edit.Location = new System.Drawing.Point(435, 14);
            this.bt_edit.Margin = new System.Windows.Forms.Padding(4);
            this.bt_edit.Name = "bt_edit";
            this.bt_edit.Size = new System.Drawing.Size(112, 39);
            this.bt_edit.TabIndex = 2;
            this.bt_edit.Text = "保存(&S)";
            this.bt_edit.UseVisualStyleBackColor = true;
            this.bt_edit.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // bt_delete
            // 
            this.bt_delete.Location = new System.Drawing.Point(226, 14);
            this.bt_delete.Margin = new System.Windows.Forms.Padding(4);
            this.bt_delete.Name = "bt_delete";
            this.bt_delete.Size = new System.Drawing.Size(112, 39);
            this.bt_delete.TabIndex = 1;
            this.bt_delete.Text = "删除(&D)";
            this.bt_delete.UseVisualStyleBackColor = true;
            this.bt_delete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // bt_add
            // 
            this.bt_add.Location = new System.Drawing.Point(18, 14);
            this.bt_add.Margin = new System.Windows.Forms.Padding(4);
            this.bt_add.Name = "bt_add";
            this.bt_add.Size = new System.Drawing.Size(112, 39);
            this.bt_add.TabIndex = 0;
            this.bt_add.Text = "添加(&A)";
            this.bt_add.UseVisualStyleBackColor = true;
            this.bt_add.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.bt_cancel);
            this.panelButtons.Controls.Add(this.bt_ok);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 572);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(966, 60);
            this.panelButtons.TabIndex = 2;
            this.panelButtons.Visible = false;
            // 
            // bt_cancel
            // 
            this.bt_cancel.Location = new System.Drawing.Point(530, 7);
            this.bt_cancel.Margin = new System.Windows.Forms.Padding(4);
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Size = new System.Drawing.Size(112, 39);
            this.bt_cancel.TabIndex = 4;
            this.bt_cancel.Text = "关闭(&C)";
            this.bt_cancel.UseVisualStyleBackColor = true;
            this.bt_cancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // bt_ok
            // 
            this.bt_ok.Location = new System.Drawing.Point(333, 7);
            this.bt_ok.Margin = new System.Windows.Forms.Padding(4);
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.Size = new System.Drawing.Size(112, 39);
            this.bt_ok.TabIndex = 3;
            this.bt_ok.Text = "保存(&S)";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // FrmTeamUsers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(966, 632);
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.panelBoard);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTeamUsers";
            this.Text = "项目成员管理";
            this.panelBoard.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 配色系统版本：在创建列之前，对字典、是否只读，以及其他的参数初始化。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBeforeCreateColumns(object sender, EventArgs e)
        {
            #region 设置部分列的参数
            // Index of the first column whose Visible is "0" when it is visited. It stays 0 if no
            // such column exists, or if the only one found is at index 0.
            int nLocationID = 0;
            SYNEVAN.FenraDex.Model.DataColumnModel userRoleModel = null;
            foreach (SYNEVAN.FenraDex.Model.DataColumnModel columnmodel in this.gridView.DataModel.Columns)
            {
                // Clears both summary settings on every column model, matching the footer being
                // hidden after creation.
                columnmodel.SummaryMode = null;
                columnmodel.SummaryMode2 = null;

                if (nLocationID == 0 && string.Equals(columnmodel.Visible, "0"))
                {
                    nLocationID = gridView.DataModel.Columns.IndexOf(columnmodel);
                }

                if (string.Equals(columnmodel.ColumnName, "User_Role"))
                {
                    userRoleModel = columnmodel;
                    columnmodel.DisplayName = "角色";
                }

                // Orderid and Interaction_Ratio_People are hidden after their own Visible check
                // has already run, so they cannot set nLocationID.
                if (string.Equals(columnmodel.ColumnName, "Orderid")
                    || string.Equals(columnmodel.ColumnName, "Interaction_Ratio_People"))
                {
                    columnmodel.Visible = "0";
                    columnmodel.TitleAlign = "MiddleCenter";
                    columnmodel.ContentAlign = "MiddleRight";
                    columnmodel.Width = gridView.ColumnMinWidth.ToString();
                }

                // Matches "User_type" exactly. The column becomes a visible drop-down offering
                // 【内部】 and 【业主】.
                if (string.Equals(columnmodel.ColumnName, "User_type"))
                {
                    columnmodel.Visible = "1";
                    columnmodel.TitleAlign = "MiddleCenter";
                    columnmodel.ContentAlign = "MiddleRight";
                    columnmodel.Width = gridView.ColumnMinWidth.ToString();
                    columnmodel.DisplayName = "人员类型";
                    columnmodel.DicDataRows = "【内部】,【业主】";
                    columnmodel.EditMode = "UseEditor";//下拉列表选择
                }

            }
            
            if(userRoleModel != null)
            {
                // Moves the role column to nLocationID. The index was found before the removal, so
                // the columns after the old position shift left. For example, [A, User_Role,
                // B(hidden)] gives index 2, and after the move the order is [A, B, User_Role].
                gridView.DataModel.Columns.Remove(userRoleModel);
                gridView.DataModel.Columns.Insert(nLocationID, userRoleModel);
            }
            
            #endregion

        }

        /// <summary>
        /// 配色系统版本：创建列之后，读取整体系统变量、读取数据集合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAfterCreateColumns(object sender, EventArgs e)
        {
            //不显示footer
            gridView.DevGridView.OptionsView.ShowFooter = false;

            //取消统计项
            foreach (DevExpress.XtraGrid.Columns.GridColumn column in gridView.DevGridView.Columns)
            {
                // Turns off totals on every created column.
                column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.None;
            }

            if (BIMConfig.IsFenraDexBaseVersion)
            {
                //确定哪几个字段显示、哪几个字段可以编辑：
                List<string> colArray = DataUtility.Split("User_type,User_Role");
                // In the base version, only User_type and User_Role are shown and only User_Role
                // is editable. Sorting is off, which keeps the row order that the plus button
                // relies on.
                List<string> colAllowedit = DataUtility.Split("User_Role");

                foreach (DevExpress.XtraGrid.Columns.GridColumn column in gridView.DevGridView.Columns)
                {
                    column.Visible = colArray.Contains(column.FieldName);
                    column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;

                    column.OptionsColumn.AllowEdit = bCanMofidy
                        && colAllowedit.Contains(column.FieldName);
                    // Columns that cannot be edited also lose focus, so keyboard navigation skips
                    // them.
                    if (!column.OptionsColumn.AllowEdit || (!bCanMofidy))
                    {
                        column.OptionsColumn.AllowFocus = false;
                    }
                }
            }

        }
    

        /// <summary>
        /// 配色系统版本：用户类型为【内部】，则内部用户列为白色，用户类型为【业主】，则白色背景，灰色底纹，不允许编辑。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            try
            {
                // Only rows with a data row and a User_type column are styled. Drawing errors are
                // swallowed so one bad cell does not break painting.
                if (e.RowHandle > -1)
                {
                    DataRow curRow = gridView.DevGridView.GetDataRow(e.RowHandle);
                    if (curRow != null && curRow.Table.Columns.Contains("User_type"))
                    {

                        // Only the role cell of a 【业主】 row gets black text on the Info background
                        // color.
                        if (curRow["User_type"].ToString() == "【业主】"
                            && string.Equals(e.Column.FieldName, "User_Role"))
                        {
                            e.Appearance.ForeColor = System.Drawing.Color.Black;
                            e.Appearance.BackColor = System.Drawing.SystemColors.Info;
                            e.Appearance.Options.UseForeColor = true;
                            e.Appearance.Options.UseBackColor = true;
                        }

                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// 捋一下组件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustomRowCellEditForEditing(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            //需要对当前的编辑器：
            if (e.RepositoryItem != null && string.Equals(e.Column.FieldName, "User_Role"))
            {
                // Fires as the role cell's editor opens, so the plus and minus buttons match the
                // row being edited.
                ShowButtonInDic();
            }
        }
    }
}
