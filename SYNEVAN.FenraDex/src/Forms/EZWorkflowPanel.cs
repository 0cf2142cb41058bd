/*
 * Shows one workflow list row at a time. The top button editor either opens a list picker or acts
 * on the current row, the tree shows the task node that BIMDesignPanel builds for that row, and a
 * second tab shows handling opinions. LoadData fetches the list once and selects its first row.
 * InitWorkflowListRow resets per-item state and then fills the caption, opinions and tree from a
 * row. The mode is decided only by the caption of the second editor button (IsRunWorkflow), which
 * ShowWfList sets, and the context menu and ToolStripActionExecute branch on it. After a task is
 * terminated or taken back, ShowNextWorkflowItem moves to the next row or blanks the panel.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

using SYNEVAN.FenraDex.Model;


namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// EZ电子审批面板
    /// </summary>
    public partial class EZWorkflowPanel : UserControl
    {
        public EZWorkflowPanel()
        {
            InitializeComponent();
            // Each construction overwrites the static, so Instance returns the most recently
            // constructed panel.
            s_Instance = this;
        }

        #region 字段

        /// <summary>
        /// 定义办理
        /// </summary>
        const string RunStatus = "办理";

        /// <summary>
        /// 定义查看
        /// </summary>
        const string ViewStatus = "查看";

        static EZWorkflowPanel s_Instance;

        /// <summary>
        /// 当前流程ID
        /// </summary>
        string _ListViewID;

        /// <summary>
        /// 当前流程行
        /// </summary>
        DataRow _ListView;

        /// <summary>
        /// 流程列表数据
        /// </summary>
        DataSet _ListDataSet;

        /// <summary>
        /// 当前办理节点
        /// </summary>
        TreeNode _WorkItemNode;

        /// <summary>
        /// 表单数据实体名
        /// </summary>
        string _DataEntityName;

        /// <summary>
        /// Form data opened on demand by GetWorkflowItemFormDataRow; ClearTaskNode resets it to
        /// null.
        /// </summary>
        DataSet _WorkItemDataSet;

        /// <summary>
        /// Cached first row of _WorkItemDataSet; null means the form data has not been opened for
        /// the current item.
        /// </summary>
        DataRow _WorkItemRow;

        /// <summary>
        /// Its getPrimaryKey result names the column whose value becomes _WorkItemID.
        /// </summary>
        DataModel _BindEntityAdapter;

        /// <summary>
        /// Primary-key value of the form row, stored as a string.
        /// </summary>
        object _WorkItemID;

        #endregion

        #region 属性

        /// <summary>
        /// EZWorkflowPanel的唯一明实例
        /// </summary>
        public static EZWorkflowPanel Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// 当前选中的办理节点
        /// </summary>
        public TreeNode WorkItemNode
        {
            // Root task node built by InitWorkItemTree; null until a row has been loaded.
            get { return _WorkItemNode; }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 装载数据（一次运行只装载一次最后打开的节点对应的流程列表）
        /// </summary>
        public void LoadData()
        {
            // The outer catch covers everything after the fetch, including row initialisation, and
            // shows only a generic message.
            try
            {
                // Once a list is held, later calls do nothing; ReloadData nulls the field to force
                // a new fetch.
                if (_ListDataSet != null)
                {
                    return;
                }

                // Fits the top panel to the editor plus padding, e.g. 31 + 2 + 2 = 35 with the
                // designer sizes.
                _TopPanel.Height = this._ListButtonEdit.Height + this._TopPanel.Padding.Top + this._TopPanel.Padding.Bottom;
                this._TopPanel.BackColor = SystemColors.Control;

                // The task nodes are created by BIMDesignPanel.Instance, so this tree borrows that
                // panel's catalog image list to show their images.
                _TreeView.ImageList = BIMDesignPanel.Instance.CatalogTreeView.ImageList;

                // Repaints the new layout before the blocking load under the progress dialog.
                this.Refresh();
                using (Progress progress = new Progress(Progress.s_DataLoading, true))
                {
                    try
                    {
                        _ListDataSet = BIMDesignPanel.OpenWorkFlowList();
                    }
                    catch (Exception e)
                    {
                        // On a failed fetch _ListDataSet stays null, so the next LoadData call
                        // tries again.
                        Log.Write(e);
                        BIMHelper.ShowMessage(e.Message);
                        return;
                    }
                    if (_ListDataSet != null && _ListDataSet.Tables.Count > 0)
                    {
                        // In "gpdi" mode no tab is added; otherwise the records tab is added only
                        // when the first table has a WFVIEW column.
                        string mode = BIMConfig.GetBIMValue("A3MODE");
                        if (mode == "gpdi")
                        {
                        }
                        else
                        {
                            if (_ListDataSet.Tables[0].Columns.Contains("WFVIEW"))
                            {
                                tabControl1.TabPages.Add(tabPage3);
                            }
                        }
                        // The first row becomes current; an empty table leaves the panel blank.
                        if (_ListDataSet.Tables[0].Rows.Count > 0)
                        {
                            InitWorkflowListRow(_ListDataSet.Tables[0].Rows[0]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                BIMHelper.ShowMessage("打开工作项目错误！");
            }
        }

        /// <summary>
        /// 重新装载数据
        /// </summary>
        public void ReloadData()
        {
            // Clearing the cache makes LoadData fetch again and reselect the first row, so the
            // current selection is lost.
            _ListDataSet = null;
            LoadData();
        }
        /// <summary>
        /// Drops the cached form data and all tree nodes, and empties the shared
        /// FlowService.s_WorkItemIsClosed collection.
        /// </summary>
        private void ClearTaskNode()
        {
            _WorkItemRow = null;
            _WorkItemDataSet = null;
            _WorkItemID = null;
            _TreeView.Nodes.Clear();

            FlowService.s_WorkItemIsClosed.Clear();
        }
        /// <summary>
        /// A null row only clears the task state.
        /// </summary>
        private void InitWorkflowListRow(DataRow procRow)
        {
            ClearTaskNode();

            if (procRow != null)
            {
                // A row picked from FrmWfList may belong to another DataSet; adopting it keeps the
                // LoadData guard and ShowNextWorkflowItem working on the row's own data.
                if (this._ListDataSet != procRow.Table.DataSet)
                {
                    this._ListDataSet = procRow.Table.DataSet;
                }

                this._ListView = procRow;
                // The row must have wfprolist_id and name columns, or the indexer throws.
                this._ListViewID = _ListView["wfprolist_id"].ToString();
                this._DataEntityName = _ListView["name"].ToString();

                ShowTaskAdvice(procRow);

                // The editor's text is hidden, but its value is later read back as Text when the
                // item is opened in view mode.
                this._ListButtonEdit.EditValue = _ListView[BIMDesignPanel.WfTaskNodeField];
                this._ListButtonEdit.Refresh();

                ClearTaskNode();

                InitWorkItemTree();

                // The handler ignores its arguments, so passing nulls is acceptable.
                tabControl1_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Picks one of two displays. When the config asks for all opinions or this is the base
        /// version, it builds one EZWorkflowOpin per opinion row. Otherwise it shows the row's
        /// WFVIEW text in the read-only box.
        /// </summary>
        private void ShowTaskAdvice(DataRow procRow)
        {
            // Convert.ToInt32 throws if wfprolist_id or wfparid is DBNull.
            int wfprolist_id = Convert.ToInt32(procRow["wfprolist_id"]);
            int wfparid = Convert.ToInt32(procRow["wfparid"]);
            if (BIMConfig.CurrWorkItemShowAllOpinions || BIMConfig.IsFenraDexBaseVersion)
            {
                this._AdviceText.Visible = false;
                this.flowLayoutPanel1.AutoScroll = true;
                this.flowLayoutPanel1.Visible = true;
                this.flowLayoutPanel1.Controls.Clear();
                // Opinions are fetched only when the records tab has been added to the tab
                // control.
                if (tabControl1.TabPages.Contains(tabPage3))
                {
                    DataTable currentOpinions = null;
                    DataTable wf_opinionTable = null;
                    FlowService.GetOpinionList(wfprolist_id, wfparid, out currentOpinions, out wf_opinionTable);
                    // Both tables are required; if either is null the flow panel stays empty.
                    if (currentOpinions != null && wf_opinionTable != null)
                    {
                        // Iterating DefaultView adds the panels in the view's order; the top-down
                        // flow stacks them in that order.
                        foreach (DataRowView drv in wf_opinionTable.DefaultView)
                        {
                            EZWorkflowOpin panel = new EZWorkflowOpin();
                            panel.Dock = DockStyle.Top;
                            panel.AutoSize = true;
                            flowLayoutPanel1.Controls.Add(panel);
                            panel.LoadOpinion(drv.Row);
                        }
                    }
                }
            }
            else
            {
                this._AdviceText.Visible = true;
                this.flowLayoutPanel1.Visible = false;
                // Without a WFVIEW column the text box keeps whatever text it had before.
                if (procRow.Table.Columns.Contains("WFVIEW"))
                {
                    _AdviceText.Text = procRow["WFVIEW"].ToString();
                }
            }

        }
        /// <summary>
        /// 流程列表按钮的文字
        /// </summary>
        public string WfButtonText
        {
            // Buttons[1] is the caption button after the search glyph. Its caption also serves as
            // the mode flag that IsRunWorkflow reads.
            get
            {
                return _ListButtonEdit.Properties.Buttons[1].Caption;
            }
            set
            {
                _ListButtonEdit.Properties.Buttons[1].Caption = value;
            }
        }
        /// <summary>
        /// 加载当前流程节点的工作事务树
        /// </summary>
        private void InitWorkItemTree()
        {
            // BeginUpdate/EndUpdate suppress repainting while the tree is rebuilt.
            this._TreeView.BeginUpdate();
            this._TreeView.Nodes.Clear();
            // The tree's Tag records whether the tree was built in run mode.
            this._TreeView.Tag = IsRunWorkflow();

            _WorkItemNode = BIMDesignPanel.Instance.CreateWorkflowTaskNode(_ListView);
            // Attaching the menu to the root node makes a right-click on it open the menu;
            // _contextMenu_Opening then reads the selected node.
            _WorkItemNode.ContextMenuStrip = _ContextMenu;
            // BIMDesignPanel fills the node before it is attached to this tree.
            BIMDesignPanel.Instance.CreateWFBoxTaskFile(_WorkItemNode);
            this._TreeView.Nodes.Add(_WorkItemNode);

            this._TreeView.ExpandAll();

            this._TreeView.EndUpdate();
        }

        /// <summary>
        /// 切换到下一个工作项目
        /// </summary>
        public void ShowNextWorkflowItem()
        {
            if (this._ListView == null)
            {
                return;
            }
            // Advances by position, e.g. current index 2 in a 3-row table gives 3, which is not
            // below 3, so the panel is blanked instead.
            int i = this._ListView.Table.Rows.IndexOf(this._ListView) + 1;
            if (i < _ListDataSet.Tables[0].Rows.Count)
            {
                InitWorkflowListRow(_ListDataSet.Tables[0].Rows[i]);
            }
            else
            {
                // With _ListView null, later menu actions return early until another row is
                // loaded.
                this._ListView = null;
                this._ListButtonEdit.Text = string.Empty;
                _TreeView.Nodes.Clear();
                _AdviceText.Text = string.Empty;
            }
        }

        /// <summary>
        /// 检查协同或构件流程的数据是否已就绪
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool IsFlowDataReady(DataRow row)
        {
            // Only coop or component data IDs need a non-empty wffiles column; every other ID
            // counts as ready.
            string dataId = row["wfbdnr"].ToString();
            bool isCoopData = DataUtility.CheckIsCoopFlowDataID(dataId) || DataUtility.CheckIsComponentDataID(dataId);
            if (isCoopData)
            {
                return row.Table.Columns.Contains("wffiles") && row["wffiles"].ToString().Length > 0;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 打开当前工作项目进行办理或查看
        /// </summary>
        /// <param name="isHandle"></param>
        /// <param name="actionType"></param>
        private void ToolStripActionExecute(bool isHandle, int actionType)
        {
            // isHandle and actionType are forwarded only in run mode (1 from submit or handle, 2
            // from send back); view mode opens the item through FlowService by list id.
            if (this._ListView == null)
            {
                return;
            }
            if (IsRunWorkflow())
            {
                bool openItem = true;
                if (BIMHelper.CheckWfFileAppendable(_WorkItemNode) && IsFlowDataReady(_ListView))
                {
                    string flowName = _ListView["proname"].ToString();
                    int flowType = BIMHelper.GetFlowType(flowName);
                    int stepType = Convert.ToInt32(_ListView["wfstepid"]);
                    // Example: flow type 3 at step 2 prompts first; flow type 7, or step 3, opens
                    // directly.
                    if (flowType >= 1 && flowType <= 6 && (stepType == 1 || stepType == 2))
                    {
                        string boxText = "回退文件到文件盒";
                        DialogResult result = BIMHelper.ShowQuestion("文件盒中还有文件，是否先回退到文件盒？", MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            bool found = false;
                            TreeNode boxNode = BIMHelper.GetSrcNodeInWfBox(_WorkItemNode, ref found, ref flowType);
                            if (boxNode != null)
                            {
                                // When the user agrees and a source node is found in the box, the
                                // files are returned and the item is not opened.
                                openItem = false;
                                BIMFile file = new BIMFile(boxText);
                                BIMHelper.UpdateWfTaskFiles(file, boxText, _WorkItemNode, false);
                            }
                        }
                    }
                }
                if (openItem)
                {
                    // RefreshNodeAndButton is passed as the callback, and it reloads the whole
                    // list.
                    BIMDesignPanel.Instance.OpenWorkflowItem(WfButtonText, _WorkItemNode, isHandle, actionType, new MethodInvoker(RefreshNodeAndButton));
                }
            }
            else
            {
                FlowService.OpenWorkflowItem(_ListButtonEdit.Text, Convert.ToInt32(_ListViewID), true, false);
            }
        }

        private void _TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Any click selects the node, so the context menu and box handlers, which read
            // SelectedNode, act on the clicked node.
            e.Node.TreeView.SelectedNode = e.Node;
        }

        /// <summary>
        /// 双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _TreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            BIMDesignPanel.DesignNodeTag tag = e.Node.Tag as BIMDesignPanel.DesignNodeTag;
            // Only nodes whose tag carries a file row open a file; all others ignore the
            // double-click.
            if (tag != null && tag.WFFileDataRow != null)
            {
                BIMDesignPanel.Instance.ShowWorkflowFile(e.Node);
            }
        }

        /// <summary>
        /// Opens the entity named by the row's name column, using wfbdnr as the data id, and takes
        /// the first row, which must exist. The result stays cached until ClearTaskNode runs.
        /// </summary>
        private DataRow GetWorkflowItemFormDataRow()
        {
            //根据表单字段值获取对应的数据行对象
            if (this._WorkItemRow == null)
            {
                string pk = this._BindEntityAdapter.getPrimaryKey();
                string dataId = this._ListView["wfbdnr"].ToString();
                this._WorkItemDataSet = DataService.OpenDataEntity2(this._DataEntityName, dataId);
                _WorkItemRow = _WorkItemDataSet.Tables[0].Rows[0];
                this._WorkItemID = _WorkItemRow[pk].ToString();
            }
            return _WorkItemRow;
        }

        public void ShowWfList()
        {
            using (FrmWfList frm = new FrmWfList())
            {
                // Only an OK result with a selected row changes anything. wftype "办理" selects run
                // mode, and any other value selects "我发起的流程", which is view mode.
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    string wftype;
                    DataRow row = frm.GetSelectedRow(out wftype);
                    if (row != null)
                    {
                        WfButtonText = wftype == "办理" ? "运行中的工作事务" : "我发起的流程";
                        InitWorkflowListRow(row);
                    }
                }
            }
        }
        private void _ListButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Index 0 is the search glyph and opens the list picker; index 1 is the caption button
            // and handles the item like "提交办理意见".
            if (e.Button.Index == 0)
            {
                ShowWfList();
            }
            else if (e.Button.Index == 1)
            {
                ToolStripActionExecute(true, 1);
            }
        }

        public bool EnableBoxSend
        {
            get 
            {
                // Requires the selected node's Tag to be a DesignNodeTag with WFTaskDataRow set.
                // Returns true when that row's WFPreID value is empty.
                TreeNode srcNode = _TreeView.SelectedNode;
                if (srcNode == null)
                {
                    return false;
                }
                BIMDesignPanel.DesignNodeTag nodeTag = srcNode.Tag as BIMDesignPanel.DesignNodeTag;
                return nodeTag.WFTaskDataRow[DataUtility.s_WFPreID].ToString() == "";
            }
        }

        public bool IsFirstWorkItem
        {
            get
            {
                // Same tag requirement as EnableBoxSend; returns true when the WFNextID value is
                // empty, and Opening then hides send-back.
                TreeNode srcNode = _TreeView.SelectedNode;
                if (srcNode == null)
                {
                    return false;
                }
                BIMDesignPanel.DesignNodeTag nodeTag = srcNode.Tag as BIMDesignPanel.DesignNodeTag;
                return nodeTag.WFTaskDataRow[DataUtility.s_WFNextID].ToString() == string.Empty;
            }
        }

        /// <summary>
        /// Visibility is recomputed on each opening and needs a selected node. In view mode only
        /// "收回任务" remains. In run mode with empty WFPreID and WFNextID values, submit shows,
        /// send-back hides, and the command reads "办理".
        /// </summary>
        private void _contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode srcNode = _TreeView.SelectedNode;
            BIMDesignPanel.DesignNodeTag nodeTag = srcNode.Tag as BIMDesignPanel.DesignNodeTag;

            _itemDoCommand.Visible = IsRunWorkflow();
            _itemDisuse.Visible = IsRunWorkflow();
            _itemSubmit.Visible = IsRunWorkflow();

            bool enableAdd = IsRunWorkflow() && BIMHelper.CheckWfFileAppendable(srcNode);
            _boxSend.Visible = enableAdd;
            _boxReturn.Visible = enableAdd;
            toolStripSeparator1.Visible = enableAdd;

            // This later assignment overrides the earlier one for _itemSubmit.
            _itemSubmit.Visible = IsRunWorkflow() && this.EnableBoxSend;
            _itemSendBack.Visible = IsRunWorkflow() && this.EnableBoxSend && !this.IsFirstWorkItem;

            _itemDoCommand.Text = (IsRunWorkflow() && this.EnableBoxSend) ? "办理" : "提交意见";
            _itemReflashTree.Visible = IsRunWorkflow();
            toolStripSeparator3.Visible = IsRunWorkflow();
            _itemRetreat.Visible = !IsRunWorkflow();
        }

        /// <summary>
        /// The mode is a plain string match on the caption, so any other caption means view mode.
        /// </summary>
        public bool IsRunWorkflow()
        {
            return WfButtonText == "运行中的工作事务";
        }

        private void _boxSend_Click(object sender, EventArgs e)
        {
            // The menu text is used both as the BIMFile argument and as the operation label; true
            // here versus false in _boxReturn_Click selects send versus return.
            TreeNode srcNode = _TreeView.SelectedNode;
            BIMFile file = new BIMFile(_boxSend.Text);
            BIMHelper.UpdateWfTaskFiles(file, _boxSend.Text, srcNode, true);
        }

        private void _TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            BIMHelper.DrawNodeText(sender, e);
        }

        private void _boxReturn_Click(object sender, EventArgs e)
        {
            TreeNode srcNode = _TreeView.SelectedNode;
            BIMFile file = new BIMFile(_boxReturn.Text);
            BIMHelper.UpdateWfTaskFiles(file, _boxReturn.Text, srcNode, false);
        }

        private void _itemSubmit_Click(object sender, EventArgs e)
        {
            // Submit passes (false, 1) and send-back passes (false, 2), both through
            // ToolStripActionExecute.
            ToolStripActionExecute(false, 1);
        }

        private void _itemSendBack_Click(object sender, EventArgs e)
        {
            ToolStripActionExecute(false, 2);
        }

        private void _itemDoCommand_Click(object sender, EventArgs e)
        {
            ToolStripActionExecute(true, 1);
        }

        private void _itemDisuse_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._ListView == null)
                {
                    return;
                }
                // Asks for confirmation, then terminates the task by the current row's wfid; on
                // success the panel moves to the next row.
                DialogResult result = BIMHelper.ShowQuestion(string.Format("确定要废弃任务“{0}”吗？", _WorkItemNode.Text));
                if (result != DialogResult.Yes)
                {
                    return;
                }
                string errorMsg = null;
                int wfWorkID = Convert.ToInt32(_ListView["wfid"]);
                bool b = FlowService.SetWorkItemTerminated(wfWorkID, out errorMsg);
                if (b)
                {
                    ShowNextWorkflowItem();
                }
                else
                {
                    BIMHelper.ShowMessage(errorMsg);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("废弃任务出错：" + ex.Message);
            }
        }

        private void _itemReflashTree_Click(object sender, EventArgs e)
        {
            if (this._ListView == null)
            {
                return;
            }

            // Refreshes only the task node through BIMDesignPanel; the list itself is not fetched
            // again.
            BIMDesignPanel.Instance.ReflashNode(_WorkItemNode);
        }
        private void _itemRetreat_Click(object sender, EventArgs e)
        {
            using (FrmRemark frm = new FrmRemark())
            {
                // The remark dialog is titled with the menu text, and the entered remark is sent
                // with the take-back request.
                frm.Text = _itemRetreat.Text;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        string errorMsg = null;
                        // The wfid is read from the task node that GetWfTaskNode finds from
                        // _WorkItemNode, not from the current list row.
                        string wfWorkID = (BIMHelper.GetWfTaskNode(_WorkItemNode).Tag as BIMDesignPanel.DesignNodeTag).WFTaskDataRow["wfid"].ToString();
                        bool b = FlowService.GetBackWorkItem(wfWorkID, frm.Remark, out errorMsg);
                        if (b)
                        {
                            ShowNextWorkflowItem();
                        }
                        else
                        {
                            BIMHelper.ShowMessage("提交出错：" + errorMsg);
                        }
                    }
                    catch (Exception ex)
                    {
                        BIMHelper.ShowMessage(ex.Message);
                    }
                }
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 刷新当前任务节点和办理按钮
        /// </summary>
        private void RefreshNodeAndButton()
        {
            // Reloading re-fetches the list and jumps to its first row, not to the row that was
            // just handled.
            ReloadData();
        }
        #endregion
    }
}
