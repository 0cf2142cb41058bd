/*
 * Sends a workflow work item on to its next step. LoadData fetches the document entity and the
 * next-step recipient data from FlowService, fills the read-only fields and the default opinion,
 * and builds the recipient tree in one of three shapes: a fixed batch summary, a flat countersign
 * list, or activity roots with nested position folders and users. The check-event handlers enforce
 * selection rules read from the root nodes' dictionary tags and from the shared
 * wfActivityInfoTable settings. btnOk_Click picks the batch, countersign or normal path, validates
 * the checked activities, and posts them through FlowService, so LoadData must run before the
 * dialog is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 下发任务项
    /// </summary>
    public class FrmSendWorkItem : BaseForm
    {
        /// <summary>
        /// Work item id passed to every FlowService call; set once in the constructor.
        /// </summary>
        private int _workitemid = 0;
        /// <summary>
        /// Action code compared with TaskType.Return and TaskType.Dispatch to switch the title, the
        /// default checks, the check rules and the validation.
        /// </summary>
        private int _direction = 0;

        /// <summary>
        /// Root-row AttributeName values. The same strings are also used as node ImageKey values,
        /// so comparing ImageKey with these constants is how the handlers tell user nodes from
        /// folder nodes.
        /// </summary>
        private const string AttributeNameUser = "user";
        private const string AttributeNameFolder = "folder";

        /// <summary>
        /// Countersign recipient table deserialized in LoadData; each row supplies Value (user id)
        /// and Text (display name).
        /// </summary>
        private DataTable datasource = null;

        /// <summary>
        /// Distinct user ids from the countersign table, in table order; a non-empty list sends
        /// btnOk_Click down the countersign path.
        /// </summary>
        private List<string> counter_sign_users = new List<string>();

        /// <summary>
        /// Every user node built for the countersign or normal tree; GetCheckNodesForCountersign
        /// reads check state from this list rather than walking the tree.
        /// </summary>
        private List<TreeNode> userNodes = new List<TreeNode>();
        /// <summary>
        /// Top-level activity nodes of the normal tree, in RowData order; each Tag is the row
        /// dictionary that the handlers and VerifyData read.
        /// </summary>
        private List<TreeNode> rootNodes = new List<TreeNode>();

        /// <summary>
        /// Reply of GetWfActivityUsers, read for HasUser, IsBatch, NextActivityName, RowData,
        /// DataSourceDs and DataSourceDz.
        /// </summary>
        private Dictionary<string, object> wfActivityInfo = null;
        /// <summary>
        /// Settings parsed from DataSourceDz (SelectManage, BanLasted, BanBackup,
        /// OtherMainTaceLimit). Only the normal tree path sets this field; otherwise it stays null
        /// and every lookup in it yields null.
        /// </summary>
        private Dictionary<string, object> wfActivityInfoTable = null;
        /// <summary>
        /// Document entity from GetWfDataEntityInfo, read for DocSerNo, DirectionName, Title,
        /// RowData and ApprovalUserNameList.
        /// </summary>
        private Dictionary<string, object> entity = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtDocSerNo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtMatter;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtOpinion;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ImageList imageList1;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="workitemid"></param>
        /// <param name="direction"></param>
        public FrmSendWorkItem(int workitemid, int direction)
        {
            InitializeComponent();

            _workitemid = workitemid;
            _direction = direction;
        }

        /// <summary>
        /// Case-insensitive lookup by linear scan. It returns ToString of the first key matching
        /// name whose value is non-null, or null when data is null or nothing matches. Callers
        /// compare the result with "1" or "0", so a missing key is unequal to both, and a test such
        /// as != "0" passes when the key is absent.
        /// </summary>
        private string GetValueFromDictionary(Dictionary<string, object> data, string name)
        {
            if (data != null)
            {
                foreach (string key in data.Keys)
                {
                    if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase) && data[key] != null)
                    {
                        return data[key].ToString();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public bool LoadData(out bool is_countersign)
        {
            // Set first so that every early return, including the one in the catch, reports false.
            is_countersign = false;

            try
            {
                entity = FlowService.GetWfDataEntityInfo(_workitemid);

                //文档流水号
                txtDocSerNo.Text = GetValueFromDictionary(entity, "DocSerNo");

                string direction_name = GetValueFromDictionary(entity, "DirectionName");
                // A Return is refused when the document's submitted direction is the reply-opinion
                // one, before any recipient data is fetched.
                if (_direction == (int)TaskType.Return && direction_name == "回复意见")
                {
                    BIMHelper.ShowMessage("文档[" + txtDocSerNo.Text + "]的提交任务是回复意见，回复意见任务不能下发办理。");
                    return false;
                }

                wfActivityInfo = FlowService.GetWfActivityUsers(_workitemid, _direction);

                string has_user = GetValueFromDictionary(wfActivityInfo, "HasUser");
                // HasUser "0" means there are no recipients. The method returns false but sets
                // DialogResult to OK, so the caller can tell this case from the Cancel set by the
                // catch.
                if (has_user == "0")
                {
                    //流到结束任务无需下发
                    DialogResult = DialogResult.OK;
                    return false;
                }

                string nextactivityname = GetValueFromDictionary(wfActivityInfo, "NextActivityName");

                //事项名称
                txtMatter.Text = GetValueFromDictionary(entity, "Title");
                this.Text = "任务下发-" + FlowService.GetActionText(_direction);
                //默认意见
                txtOpinion.Text = FlowService.GetDefaultOpinion(_direction, nextactivityname);

                string datasourcesc = GetValueFromDictionary(wfActivityInfo, "RowData");
                string datasourceds = GetValueFromDictionary(wfActivityInfo, "DataSourceDs");

                // RowData takes precedence: when it is non-empty the batch or normal tree is built
                // and DataSourceDs is ignored. When both are empty, no tree is built and true is
                // still returned.
                if (!string.IsNullOrEmpty(datasourcesc))
                {
                    LoadSingDropTree();
                }
                else if (!string.IsNullOrEmpty(datasourceds))
                {//会签

                    is_countersign = true;
                    this.Text = this.Text + "(会签)";

                    this.groupBox1.Text = "下一环节处理人";

                    //读取会签数据
                    List<string> usernnames = new List<string>();

                    // The countersign list is shown without checkboxes. Every user is marked
                    // Checked in code and added to counter_sign_users, so no one can be
                    // deselected.
                    treeView1.Nodes.Clear();
                    treeView1.CheckBoxes = false;

                    // Countersign rows need Value and Text columns; Value is the user id later
                    // sent to CreateCounterSignWorkItems.
                    datasource = JsonUtil.DeserializeObject<DataTable>(datasourceds);

                    TreeNode rootNode = new TreeNode();
                    // The countersign root is captioned with the document serial number and has no
                    // Tag.
                    rootNode.Text = GetValueFromDictionary(entity, "DocSerNo");
                    rootNode.ImageKey = "folder";
                    rootNode.SelectedImageKey = "folder";
                    treeView1.Nodes.Add(rootNode);

                    foreach (DataRow row in datasource.Rows)
                    {
                        string username = row["Value"].ToString();

                        // A row repeating a Value already seen is skipped, so each user id appears
                        // once in the tree and once in counter_sign_users; for example, Values a,
                        // b, a produce two nodes.
                        if (!usernnames.Contains(username))
                        {
                            usernnames.Add(username);

                            TreeNode node = new TreeNode();
                            node.Tag = row;
                            node.Checked = true;
                            node.Text = row["Text"].ToString();
                            node.ImageKey = "user";
                            node.SelectedImageKey = "user";
                            rootNode.Nodes.Add(node);
                            userNodes.Add(node);

                            counter_sign_users.Add(username);
                        }
                    }
                    rootNode.Expand();
                }

                return true;
            }
            catch (Exception err)
            {
                // Any failure while loading cancels the dialog, shows the exception message and
                // logs it.
                DialogResult = DialogResult.Cancel;
                BIMHelper.ShowMessage(err.Message);
                Log.Write(err);
                return false;
            }
        }

        /// <summary>
        /// True only when IsBatch is exactly "1"; both LoadSingDropTree and btnOk_Click branch on
        /// it.
        /// </summary>
        private bool batch_send()
        {
            return GetValueFromDictionary(wfActivityInfo, "IsBatch") == "1";
        }

        /// <summary>
        /// 加载下一环节处理人
        /// </summary>
        private void LoadSingDropTree()
        {
            // try/finally ensures the check handlers are attached even when the batch branch
            // returns early. An exception in parsing still reaches LoadData's catch after the
            // handlers are attached.
            try
            {
                // Running total of user rows across all activity rows processed so far, not a
                // per-row count; the Return rule below reads it.
                int deal_num = 0;
                userNodes.Clear();
                rootNodes.Clear();
                treeView1.Nodes.Clear();

                // Batch mode shows a fixed two-node summary with checkboxes hidden. Nothing is
                // added to userNodes or rootNodes, and btnOk_Click's batch path sends no assignee
                // list.
                if (batch_send())
                {
                    //批量
                    label2.Text = "审批人员：";

                    treeView1.Nodes.Clear();
                    treeView1.CheckBoxes = false;

                    TreeNode rootNode = new TreeNode();
                    // This root caption comes from the entity's RowData, while the RowData tested
                    // in LoadData came from wfActivityInfo.
                    rootNode.Text = GetValueFromDictionary(entity, "RowData");
                    rootNode.ImageKey = "folder";
                    rootNode.SelectedImageKey = "folder";
                    treeView1.Nodes.Add(rootNode);

                    TreeNode node = new TreeNode();
                    // The node is set Checked even though checkboxes are hidden; it has no Tag and
                    // is not recorded in userNodes.
                    node.Checked = true;
                    node.Text = GetValueFromDictionary(entity, "ApprovalUserNameList");
                    node.ImageKey = "user";
                    node.SelectedImageKey = "user";
                    rootNode.Nodes.Add(node);

                    rootNode.Expand();

                    return;
                }

                //rowdata的类型是［］
                string rowdata = GetValueFromDictionary(wfActivityInfo, "RowData");
                //dataseourcedz的类型是｛｝
                string datasourcedz = GetValueFromDictionary(wfActivityInfo, "DataSourceDz");

                // Kept in the field because the check handlers and VerifyData read these settings
                // after loading.
                wfActivityInfoTable = JsonUtil.DeserializeObject<Dictionary<string, object>>(datasourcedz);

                // Each element describes one next-step activity: Name, AttributeName, AttributeID,
                // flags, and optional Nodes and Users JSON tables.
                List<Dictionary<string, object>> rows = JsonUtil.DeserializeObject<List<Dictionary<string, object>>>(rowdata);
                foreach (Dictionary<string, object> row in rows)
                {
                    DataTable nodetable = null;
                    string nodes = GetValueFromDictionary(row, "Nodes");
                    if (!string.IsNullOrEmpty(nodes))
                    {
                        // Position folder table; rows carry Id, ParentId and Name, and the build
                        // starts from ParentId "-1".
                        nodetable = JsonUtil.DeserializeObject<DataTable>(nodes);
                    }

                    DataTable usertable = null;
                    string users = GetValueFromDictionary(row, "Users");
                    if (!string.IsNullOrEmpty(users))
                    {
                        // User table; rows carry Text, Value and PositionId.
                        usertable = JsonUtil.DeserializeObject<DataTable>(users);
                        deal_num += usertable.Rows.Count;
                    }

                    // Default check state for every user node of this activity. A user-type
                    // activity starts checked unless SelectManage is "0"; a missing SelectManage
                    // counts as not "0".
                    bool check = GetValueFromDictionary(row, "AttributeName") == AttributeNameUser && GetValueFromDictionary(wfActivityInfoTable, "SelectManage") != "0";
                    //如果是只有一个办理人的，默认选中
                    if (!check && rows.Count == 1)
                    {
                        // With a single activity, users start checked when the Users table exists
                        // and has at most one row. For example, one activity with one user is
                        // pre-selected, but one with three users is not.
                        check = rows.Count == 1 && usertable != null && usertable.Rows.Count <= 1;
                    }

                    // With exactly two activities, a folder-type activity starts checked when
                    // either of the two is user-type.
                    if (!check && rows.Count == 2 && GetValueFromDictionary(row, "AttributeName") == AttributeNameFolder)
                    {
                        check = GetValueFromDictionary(rows[0], "AttributeName") == AttributeNameUser || GetValueFromDictionary(rows[1], "AttributeName") == AttributeNameUser;
                    }

                    if (!check && GetValueFromDictionary(row, "AttributeName") == AttributeNameFolder)
                    {
                        // Otherwise, a folder-type activity starts checked when its Users table
                        // exists with at most one row, or when its AttributeID matches either of
                        // the two fixed ids. For example, three users with an id matching neither
                        // stays unchecked.
                        check = ((usertable == null || usertable.Rows.Count > 1) && GetValueFromDictionary(row, "AttributeID") != "0000") != true || GetValueFromDictionary(row, "AttributeID") == "3002";
                    }

                    // For Return with several activities, once the cumulative user count passes
                    // one, this row starts unchecked. Two activities with one user each leave the
                    // first checked and the second unchecked.
                    if (_direction == (int)TaskType.Return && rows.Count > 1)
                    {
                        if (deal_num > 1)
                        {
                            check = false;
                        }
                    }

                    //目录是否展开
                    bool root_expand = true;
                    // Dispatch activities flagged IsBack stay collapsed.
                    if (_direction == (int)TaskType.Dispatch && GetValueFromDictionary(row, "IsBack") == "1")
                    {
                        root_expand = false;
                    }

                    TreeNode rootNode = new TreeNode();
                    rootNode.Text = GetValueFromDictionary(row, "Name");
                    rootNode.ImageKey = "folder";
                    rootNode.SelectedImageKey = "folder";
                    // The Tag must be the row dictionary, because every caller of FindRootNode
                    // casts the root's Tag to Dictionary<string, object>.
                    rootNode.Tag = row;
                    rootNodes.Add(rootNode);
                    treeView1.Nodes.Add(rootNode);

                    // Folders start from ParentId "-1", and each folder receives its matching
                    // users. The null-guid call then adds every user row of the activity directly
                    // under the root as well.
                    LoadSingNodeChild(nodetable, usertable, "-1", rootNode, check);
                    LoadSingUserChild(usertable, null, rootNode, check);

                    if (root_expand)
                    {
                        rootNode.Expand();
                    }

                    // For Return, if any activity built so far is flagged IsBack, the default
                    // opinion is cleared, so VerifyData will require a typed reply.
                    if (_direction == (int)TaskType.Return && verify_signtree(rootNodes))
                    {
                        txtOpinion.Text = string.Empty;
                    }
                }
            }
            finally
            {
                // Removing before adding keeps one subscription if the tree is rebuilt. The
                // designer code and the countersign path never attach these handlers, so their
                // rules apply only after LoadSingDropTree runs.
                treeView1.BeforeCheck -= treeView1_BeforeCheck;
                treeView1.BeforeCheck += treeView1_BeforeCheck;
                treeView1.AfterCheck -= treeView1_AfterCheck;
                treeView1.AfterCheck += treeView1_AfterCheck;
            }
        }

        /// <summary>
        /// Runs before a checkbox changes, and only Dispatch has rules. e.Node.Checked still holds
        /// the old state, so true means the node is about to be unchecked.
        /// </summary>
        private void treeView1_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            //阅档办理
            if (_direction == (int)TaskType.Dispatch)
            {
                try
                {
                    if (e.Node.Checked)
                    {
                        TreeNode root_node = FindRootNode(e.Node);
                        Dictionary<string, object> root_node_tag = root_node.Tag as Dictionary<string, object>;
                        // Unchecking is restricted only under user-type activities. BanLasted "1"
                        // blocks every uncheck there. BanLasted "2" blocks it when the tree has a
                        // single activity, or for any node below a root, so only a root in a
                        // multi-activity tree can be cleared.
                        if (GetValueFromDictionary(root_node_tag, "AttributeName") == AttributeNameUser)
                        {
                            if (GetValueFromDictionary(wfActivityInfoTable, "BanLasted") == "1")
                            {
                                e.Cancel = true;
                            }
                            else if (GetValueFromDictionary(wfActivityInfoTable, "BanLasted") == "2")
                            {//仅根节点不能转办
                                if (treeView1.Nodes.Count == 1)
                                {
                                    e.Cancel = true;
                                }
                                else if (e.Node.Parent != null)
                                {
                                    e.Cancel = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the check change is allowed to go through.
                    Log.Write(ex);
                }
            }
        }

        /// <summary>
        /// Acts only when the node became checked. Setting Checked on other nodes here raises
        /// BeforeCheck and AfterCheck again for them. The nested AfterCheck does nothing because
        /// those nodes end unchecked, but BeforeCheck can still cancel the uncheck.
        /// </summary>
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                #region 人数选择限制
                TreeNode root_node = FindRootNode(e.Node);
                Dictionary<string, object> root_node_tag = root_node.Tag as Dictionary<string, object>;

                if (e.Node.Checked)
                {
                    // Checking a folder under an activity flagged IsLaunch clears every other
                    // checked non-root node across the whole tree; roots keep their state.
                    if (e.Node.ImageKey == AttributeNameFolder)
                    {
                        if (GetValueFromDictionary(root_node_tag, "IsLaunch") == "1")
                        {
                            //启动处理
                            foreach (TreeNode node in GetCheckNodes(null))
                            {
                                if (node != e.Node)
                                {
                                    if (node.Parent != null)
                                    {
                                        node.Checked = false;
                                    }
                                }
                            }
                        }
                    }

                    // SelectManage "1" confines the selection to one activity: every other root
                    // and each of its checked descendants is unchecked.
                    if (GetValueFromDictionary(wfActivityInfoTable, "SelectManage") == "1")
                    {
                        //选一个部门下的节点自动反选其他部门下的节点
                        foreach (TreeNode node in treeView1.Nodes)
                        {
                            if (node != root_node)
                            {
                                node.Checked = false;

                                foreach (TreeNode child in GetCheckNodes(node))
                                {
                                    if (child != e.Node)
                                    {
                                        child.Checked = false;
                                    }
                                }
                            }
                        }
                    }

                    //选人的情况
                    if (e.Node.ImageKey == AttributeNameUser)
                    {
                        // The single-person rule applies when the activity's UserStyle is "0", or
                        // for Return unless the activity's BanLasted is "1". It clears every other
                        // checked node in the tree, including roots and folders.
                        if (GetValueFromDictionary(root_node_tag, "UserStyle") == "0" || _direction == (int)TaskType.Return && GetValueFromDictionary(root_node_tag, "BanLasted") != "1")
                        {
                            //只能选择一个人
                            foreach (TreeNode node in GetCheckNodes(null))
                            {
                                if (node != e.Node) node.Checked = false;
                            }
                        }
                        else
                        {
                            // Otherwise, for each other checked node whose activity has LaunchType
                            // "1", the root of that activity is unchecked, not the node itself.
                            foreach (TreeNode node in GetCheckNodes(null))
                            {
                                TreeNode temp_node = FindRootNode(node);
                                Dictionary<string, object> temp_node_tag = temp_node.Tag as Dictionary<string, object>;
                                if (node != e.Node && GetValueFromDictionary(temp_node_tag, "LaunchType") == "1")
                                {
                                    temp_node.Checked = false;
                                }
                            }
                        }
                    }

                    //选中的是根节点
                    if (e.Node.Parent == null)
                    {
                        //允许选择启动用户
                        if (GetValueFromDictionary(root_node_tag, "AllowSelectLaunch") == "1")
                        {
                            // AllowSelectLaunch "1" skips the remaining root rules, so this root
                            // can stay checked alongside any selection.
                            return;
                        }

                        // IsScheduleSend other than "0", or missing, clears checked nodes under
                        // activities with ScheduleSend "0". Failing that, a StartUser root clears
                        // checked nodes under activities whose ScheduleSend is not "0", so the two
                        // kinds exclude each other.
                        if (GetValueFromDictionary(root_node_tag, "IsScheduleSend") != "0")
                        {
                            foreach (TreeNode node in GetCheckNodes(null))
                            {
                                TreeNode temp_node = FindRootNode(node);
                                Dictionary<string, object> temp_node_tag = temp_node.Tag as Dictionary<string, object>;
                                if (node != e.Node && GetValueFromDictionary(temp_node_tag, "ScheduleSend") == "0")
                                {
                                    node.Checked = false;
                                }
                            }
                        }
                        else if (GetValueFromDictionary(root_node_tag, "StartUser") == "1")
                        {
                            foreach (TreeNode node in GetCheckNodes(null))
                            {
                                TreeNode temp_node = FindRootNode(node);
                                Dictionary<string, object> temp_node_tag = temp_node.Tag as Dictionary<string, object>;

                                if (node != e.Node && GetValueFromDictionary(temp_node_tag, "ScheduleSend") != "0")
                                {
                                    node.Checked = false;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception err)
            {
                Log.Write(err);
            }
        }

        /// <summary>
        /// 加载节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="users"></param>
        /// <param name="pid"></param>
        /// <param name="rootNode"></param>
        /// <param name="check"></param>
        private void LoadSingNodeChild(DataTable nodes, DataTable users, string pid, TreeNode rootNode, bool check)
        {
            // Recursive depth-first build. Each folder row whose ParentId equals pid becomes a
            // child, then its subfolders and the users whose PositionId equals its Id are added
            // under it. Quotes in ids are doubled so the DataTable.Select filter stays a valid
            // string literal.
            if (nodes != null && nodes.Rows.Count > 0)
            {
                DataRow[] dataRows = nodes.Select("ParentId='" + pid.Replace("'", "''") + "'");
                foreach (DataRow row in dataRows)
                {
                    string guid = row["Id"].ToString();

                    TreeNode node = new TreeNode();
                    node.Text = row["Name"].ToString();
                    node.ImageKey = "folder";
                    node.SelectedImageKey = "folder";
                    // Folder Tags are DataRows, unlike root Tags, so the "as Dictionary" casts in
                    // the handlers yield null for non-root nodes.
                    node.Tag = row;

                    rootNode.Nodes.Add(node);

                    LoadSingNodeChild(nodes, users, guid, node, check);
                    LoadSingUserChild(users, guid, node, check);
                }
            }
        }

        /// <summary>
        /// 构建子节点
        /// </summary>
        /// <param name="users"></param>
        /// <param name="guid"></param>
        /// <param name="rootNode"></param>
        /// <param name="check"></param>
        private void LoadSingUserChild(DataTable users, string guid, TreeNode rootNode, bool check)
        {
            // A null or empty guid selects every user row; otherwise only rows whose PositionId
            // equals guid are used. Each user node takes the activity's default check state and is
            // recorded in userNodes.
            if (users != null && users.Rows.Count > 0)
            {
                DataRow[] rows = null;

                if (string.IsNullOrEmpty(guid))
                {
                    rows = users.Select();
                }
                else
                {
                    rows = users.Select("PositionId='" + guid.Replace("'", "''") + "'");
                }

                foreach (DataRow row in rows)
                {
                    TreeNode node = new TreeNode();
                    node.Tag = row;
                    node.Checked = check;
                    node.Text = row["Text"].ToString();
                    node.ImageKey = "user";
                    node.SelectedImageKey = "user";

                    rootNode.Nodes.Add(node);
                    userNodes.Add(node);
                }
            }
        }

        /// <summary>
        /// 得到节点的所有选中的子节点
        /// </summary>
        /// <param name="node">父节点</param>
        /// <returns>该节点的所有选中的子节点</returns>
        private List<TreeNode> GetCheckNodes(TreeNode node)
        {
            // Preorder walk that collects checked descendants. A null node means the whole tree,
            // with roots included; the starting node itself is never collected.
            List<TreeNode> checkNodes = new List<TreeNode>();
            GetCheckNodes(node, checkNodes);
            return checkNodes;
        }

        /// <summary>
        /// 得到所有选中的节点
        /// </summary>
        private void GetCheckNodes(TreeNode node, List<TreeNode> checkNodes)
        {
            TreeNodeCollection nodes = node == null ? treeView1.Nodes : node.Nodes;

            foreach (TreeNode child in nodes)
            {
                if (child.Checked)
                {
                    checkNodes.Add(child);
                }
                GetCheckNodes(child, checkNodes);
            }
        }

        /// <summary>
        /// 得到节点的所有子节点
        /// </summary>
        /// <param name="node">父节点</param>
        /// <returns>该节点的所有子节点</returns>
        private List<TreeNode> GetAllNodes(TreeNode node)
        {
            // Same walk as GetCheckNodes, but collects every descendant whatever its check state.
            List<TreeNode> checkNodes = new List<TreeNode>();
            GetAllNodes(node, checkNodes);
            return checkNodes;
        }

        /// <summary>
        /// 得到所有节点
        /// </summary>
        private void GetAllNodes(TreeNode node, List<TreeNode> checkNodes)
        {
            TreeNodeCollection nodes = node == null ? treeView1.Nodes : node.Nodes;
            foreach (TreeNode child in nodes)
            {
                checkNodes.Add(child);
                GetAllNodes(child, checkNodes);
            }
        }

        /// <summary>
        /// 得到节点的所有选中的人员节点
        /// </summary>
        /// <param name="node">父节点</param>
        /// <returns>该节点的所有子节点</returns>
        private List<TreeNode> GetCheckUserNodes(TreeNode node)
        {
            // Collects checked descendants whose ImageKey marks them as users; folders are walked
            // through but not collected.
            List<TreeNode> checkNodes = new List<TreeNode>();
            GetCheckUserNodes(node, checkNodes);
            return checkNodes;
        }

        /// <summary>
        /// 得到节点的所有选中的人员节点
        /// </summary>
        private void GetCheckUserNodes(TreeNode node, List<TreeNode> checkNodes)
        {
            TreeNodeCollection nodes = node == null ? treeView1.Nodes : node.Nodes;

            foreach (TreeNode child in nodes)
            {
                if (child.Checked && child.ImageKey == AttributeNameUser)
                {
                    checkNodes.Add(child);
                }
                GetCheckUserNodes(child, checkNodes);
            }
        }

        /// <summary>
        /// 得到所有选中的节点
        /// </summary>
        /// <returns>所有选中的节点</returns>
        private List<TreeNode> GetCheckNodesForCountersign()
        {
            // Reads the userNodes list instead of the tree, so it returns only user nodes, in
            // build order, including those under collapsed roots.
            List<TreeNode> checkNodes = new List<TreeNode>();

            foreach (TreeNode child in userNodes)
            {
                if (child != null && child.Checked)
                {
                    checkNodes.Add(child);
                }
            }

            return checkNodes;
        }

        /// <summary>
        /// 查找选中的末节点的根节点
        /// </summary>
        /// <param name="curNode">选中的末节点</param>
        /// <returns>选择的末节点的根节点</returns>
        private TreeNode FindRootNode(TreeNode curNode)
        {
            // Climbs Parent links to the top-level node; a root returns itself.
            TreeNode node = curNode.Parent == null ? curNode : curNode.Parent;
            while (node.Parent != null) node = node.Parent;
            return node;
        }

        private List<TreeNode> GetCheckedRootNodes()
        {
            // This local list shadows the rootNodes field. An activity counts as selected when any
            // of its users is checked, or when its root is checked and flagged StartUser,
            // NextToRead or ScheduleSend. A checked root with no checked users and none of these
            // flags is left out, and duplicates are skipped.
            List<TreeNode> rootNodes = new List<TreeNode>();

            var checkNodes = GetCheckNodesForCountersign();

            foreach (TreeNode temp_node in checkNodes)
            {
                TreeNode root_node = FindRootNode(temp_node);
                if (!rootNodes.Contains(root_node))
                {
                    rootNodes.Add(root_node);
                }
            }

            //发起人
            foreach (TreeNode node in treeView1.Nodes)
            {
                if (node.Checked)
                {
                    Dictionary<string, object> tag = node.Tag as Dictionary<string, object>;
                    if ((GetValueFromDictionary(tag, "StartUser") == "1" || GetValueFromDictionary(tag, "NextToRead") == "1" || GetValueFromDictionary(tag, "ScheduleSend") == "1") && !rootNodes.Contains(node))
                    {
                        rootNodes.Add(node);
                    }
                }
            }

            return rootNodes;
        }

        private bool verify_signtree(List<TreeNode> checked_activities)
        {
            // True only for Return when at least one given activity has IsBack "1"; for any other
            // direction it returns false without looking at the nodes.
            List<TreeNode> back_nodes = new List<TreeNode>();

            if (_direction == (int)TaskType.Return)
            {
                foreach (TreeNode node in checked_activities)
                {
                    Dictionary<string, object> tag = node.Tag as Dictionary<string, object>;
                    if (GetValueFromDictionary(tag, "IsBack") == "1")
                    {
                        back_nodes.Add(node);
                    }
                }
            }

            return back_nodes.Count > 0;
        }

        /// <summary>
        /// 校验
        /// </summary>
        /// <returns></returns>
        private bool VerifyData(List<TreeNode> checked_activitys)
        {
            // Trimmed, so an opinion made only of spaces counts as empty.
            string opinion = txtOpinion.Text.Trim();
            string matter = txtMatter.Text.Trim();

            // An empty selection is rejected whatever the direction.
            if (checked_activitys.Count == 0)
            {
                BIMHelper.ShowMessage("请选择接收单位或人");
                return false;
            }

            if (_direction == (int)TaskType.Dispatch)
            {
                // With BanBackup "0", every selected root is checked. A selected start-user or
                // schedule root fails outright. A single-check or
                // user-type root that is not a launch root needs at least one checked user below
                // it.
                if (GetValueFromDictionary(wfActivityInfoTable, "BanBackup") == "0")
                {//下发如果设置不允许有备办就必须选择主办，并且主办确定只能一个
                    foreach (TreeNode root_node in checked_activitys)
                    {
                        Dictionary<string, object> root_node_tag = root_node.Tag as Dictionary<string, object>;
                        if (GetValueFromDictionary(root_node_tag, "ScheduleSend") == "1" || GetValueFromDictionary(root_node_tag, "StartUser") == "1")
                        {
                            BIMHelper.ShowMessage("你选择的是发起人" + GetValueFromDictionary(root_node_tag, "Name") + "，这不允许有备办，请选择主办。");
                            return false;
                        }
                        else if ((GetValueFromDictionary(root_node_tag, "CheckNumSingle") == "1" || GetValueFromDictionary(root_node_tag, "AttributeName") == AttributeNameUser) && GetValueFromDictionary(root_node_tag, "IsLaunch") != "1")
                        {
                            // Counts checked user nodes anywhere under the root, including users
                            // placed directly under it.
                            List<TreeNode> mainTaceNodes = GetCheckUserNodes(root_node);

                            if (mainTaceNodes.Count == 0)
                            {
                                BIMHelper.ShowMessage("你选择的是发起人" + GetValueFromDictionary(root_node_tag, "Name") + "，这不允许有备办，请选择主办。");
                                return false;
                            }
                        }
                    }
                }
                else if (GetValueFromDictionary(wfActivityInfoTable, "OtherMainTaceLimit") == "1")
                {//下发事项只能有一个备阅办
                    // More than one selected activity fails; a single activity with several users
                    // passes.
                    if (checked_activitys.Count > 1)
                    {
                        BIMHelper.ShowMessage("记录包含主办会办限制设置，必须选择唯一的备办会办人员进行下发。");
                        return false;
                    }
                }
            }
            else if (_direction == (int)TaskType.Return)
            {
                // Return accepts exactly one activity; the count is of activities, not of users.
                if (checked_activitys.Count > 1)
                {
                    BIMHelper.ShowMessage("回复文档的提交任务，只能选择一个人提交。");
                    return false;
                }

                // A blank opinion fails only when the chosen activity is flagged IsBack.
                if (string.IsNullOrEmpty(opinion) && verify_signtree(checked_activitys))
                {
                    BIMHelper.ShowMessage("路由回复意见流程,必须填写回复意见");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 获取选择部门信息
        /// </summary>
        /// <param name="checked_activitys"></param>
        /// <returns></returns>
        private List<Dictionary<string, object>> GetCheckActivitys(List<TreeNode> checked_activitys)
        {
            // Builds one dictionary per selected activity: RowID from the root row's ParentId,
            // Name, and AssigneeSer joined from the Value of checked user nodes under that root,
            // with empty Values dropped. The dictionary indexer throws KeyNotFoundException when
            // ParentId or Name is missing.
            List<Dictionary<string, object>> activitys = new List<Dictionary<string, object>>();

            foreach (TreeNode node in checked_activitys)
            {
                List<string> userids = new List<string>();
                Dictionary<string, object> tags = node.Tag as Dictionary<string, object>;

                // Recomputed for each activity; it scans all checked user nodes and keeps those
                // whose top-level node is this root.
                var checked_users = GetCheckNodesForCountersign();
                foreach (TreeNode user_node in checked_users)
                {
                    TreeNode root_node = FindRootNode(user_node);
                    if (root_node == node)
                    {
                        DataRow row = user_node.Tag as DataRow;

                        string user_id = row["Value"].ToString();
                        if (!string.IsNullOrEmpty(user_id))
                        {
                            userids.Add(user_id);
                        }
                    }
                }

                Dictionary<string, object> activity = new Dictionary<string, object>();
                activity["RowID"] = tags["ParentId"];
                activity["Name"] = tags["Name"];
                activity["AssigneeSer"] = DataUtility.Join(userids);

                activitys.Add(activity);
            }

            return activitys;
        }

        /// <summary>
        /// 任务下发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string opinion = txtOpinion.Text.Trim();

            //是否批量下发
            if (batch_send())
            {
                Dictionary<string, object> result = null;
                string action_name = FlowService.GetActionText(_direction);

                using (Progress wait = new Progress("正在" + action_name + "中，请稍候..."))
                {
                    result = FlowService.TransmitWorkItem(_workitemid, txtMatter.Text.Trim(), txtOpinion.Text.Trim(), _direction, "");
                }

                // Convert.ToBoolean returns false for a null string, so a reply without IsSuccess
                // shows Message. A value other than True or False throws FormatException.
                if (Convert.ToBoolean(GetValueFromDictionary(result, "IsSuccess")))
                {
                    BIMHelper.ShowMessage(action_name + "成功！");
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    BIMHelper.ShowMessage(GetValueFromDictionary(result, "Message"));
                }

                return;
            }

            //是否会签
            if (counter_sign_users.Count > 0)
            {
                if (string.IsNullOrEmpty(opinion))
                {
                    BIMHelper.ShowMessage("请输入意见。");
                    return;
                }

                Dictionary<string, object> dictionary = null;

                using (Progress wait = new Progress("正在进行会签下发,请稍等..."))
                {
                    dictionary = FlowService.CreateCounterSignWorkItems(_workitemid, counter_sign_users, opinion);
                }

                if (Convert.ToBoolean(GetValueFromDictionary(dictionary, "IsSuccess")))
                {
                    BIMHelper.ShowMessage("会签下发成功！");
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    BIMHelper.ShowMessage(GetValueFromDictionary(dictionary, "Message"));
                }

                return;
            }

            //获取所有选中项
            List<TreeNode> checked_activitys = GetCheckedRootNodes();

            //校验
            if (!VerifyData(checked_activitys)) return;

            //选择人的VALUE
            List<Dictionary<string, object>> activitys = GetCheckActivitys(checked_activitys);

            try
            {
                Dictionary<string, object> result = null;
                string action_name = FlowService.GetActionText(_direction);

                using (Progress wait = new Progress("正在" + action_name + "中，请稍候..."))
                {
                    // The activity list is sent as JSON in the assignee argument.
                    string assignee_users = JsonUtil.SerializeObject(activitys);
                    //切换环节
                    result = FlowService.TransmitWorkItem(_workitemid, txtMatter.Text.Trim(), txtOpinion.Text.Trim(), _direction, assignee_users);
                }

                if (Convert.ToBoolean(GetValueFromDictionary(result, "IsSuccess")))
                {
                    BIMHelper.ShowMessage(action_name + "成功！");
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    BIMHelper.ShowMessage(GetValueFromDictionary(result, "Message"));
                }
            }
            catch (Exception err)
            {
                BIMHelper.ShowMessage(err.Message);
                Log.Write(err);
            }
        }

        /// <summary>
        /// Closes without calling FlowService.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region 节点选择着色
        /// <summary>
        /// Owner-draws only the label. It fills the text bounds with bcolor and writes the text in
        /// tcolor 2 pixels lower. Folder bounds are shifted 13 pixels left before both the fill and
        /// the text.
        /// </summary>
        private void DrawTreeNode(DrawTreeNodeEventArgs e, Color bcolor, Color tcolor)
        {
            Rectangle bounds = e.Bounds;
            bool ProgramFolder = e.Node.ImageKey == AttributeNameFolder;

            using (Brush lineBrush = new SolidBrush(bcolor))
            {
                if (ProgramFolder) bounds.X -= 13;

                e.Graphics.FillRectangle(lineBrush, bounds);
            }
            using (Brush foreBrush = new SolidBrush(tcolor))
            {
                e.Graphics.DrawString(e.Node.Text, e.Node.TreeView.Font, foreBrush, bounds.X, bounds.Y + 2);
            }
        }

        /// <summary>
        /// DrawNode handler. Selected nodes get the system highlight background and white text,
        /// unless the node's own fore colour is something other than gray or black. Other nodes get
        /// the tree's background and black text unless a fore colour is set.
        /// </summary>
        private void UserControl1_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = false;
            if ((e.State & TreeNodeStates.Selected) != 0 || e.Node == treeView1.SelectedNode)
            {
                Color result = e.Node.ForeColor == Color.Empty || e.Node.ForeColor == Color.Gray || e.Node.ForeColor == Color.Black ? Color.White : e.Node.ForeColor;
                DrawTreeNode(e, SystemColors.Highlight, result);
            }
            else
            {
                Color result2 = e.Node.ForeColor == Color.Empty ? Color.Black : e.Node.ForeColor;
                DrawTreeNode(e, treeView1.BackColor, result2);
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer components, which include imageList1, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 窗体布局代码
        /// <summary>
        /// Designer layout. The tree starts with CheckBoxes on and OwnerDrawText, so
        /// UserControl1_DrawNode paints every label. Node ImageKey values are resolved against
        /// imageList1, which is loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSendWorkItem));
            this.label4 = new System.Windows.Forms.Label();
            this.txtDocSerNo = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMatter = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtOpinion = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(33, 50);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 18);
            this.label4.TabIndex = 0;
            this.label4.Text = "文档流水号：";
            //
            // txtDocSerNo
            //
            this.txtDocSerNo.Location = new System.Drawing.Point(140, 44);
            this.txtDocSerNo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtDocSerNo.Name = "txtDocSerNo";
            this.txtDocSerNo.ReadOnly = true;
            this.txtDocSerNo.Size = new System.Drawing.Size(380, 28);
            this.txtDocSerNo.TabIndex = 3;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(33, 102);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "事项名称：";
            //
            // txtMatter
            //
            this.txtMatter.Location = new System.Drawing.Point(140, 96);
            this.txtMatter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtMatter.Name = "txtMatter";
            this.txtMatter.ReadOnly = true;
            this.txtMatter.Size = new System.Drawing.Size(380, 28);
            this.txtMatter.TabIndex = 4;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(33, 154);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 18);
            this.label2.TabIndex = 2;
            this.label2.Text = "办理意见：";
            //
            // txtOpinion
            //
            this.txtOpinion.Location = new System.Drawing.Point(140, 148);
            this.txtOpinion.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtOpinion.Multiline = true;
            this.txtOpinion.Name = "txtOpinion";
            this.txtOpinion.Size = new System.Drawing.Size(380, 205);
            this.txtOpinion.TabIndex = 0;
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.treeView1);
            this.groupBox1.Location = new System.Drawing.Point(538, 18);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(309, 342);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "下一环节处理人";
            //
            // treeView1
            //
            this.treeView1.CheckBoxes = true;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(4, 25);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(301, 313);
            this.treeView1.TabIndex = 0;
            this.treeView1.DrawNode += UserControl1_DrawNode;
            //
            // imageList1
            //
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Empty;
            //
            // btnOk
            //
            this.btnOk.Location = new System.Drawing.Point(300, 400);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(112, 39);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "确 定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(474, 400);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取 消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // FrmSendWorkItem
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(878, 452);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.txtOpinion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtMatter);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtDocSerNo);
            this.Controls.Add(this.label4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "工作联系单下发";
            this.Text = "工作联系单下发";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
