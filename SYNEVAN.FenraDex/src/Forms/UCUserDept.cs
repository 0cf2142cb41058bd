/*
 * Builds a tree of departments with their users nested inside and lets the user find a person by
 * display name or login. LoadData fetches department and user tables and adds a TreeNode column to
 * each. It then calls AppendDeptUserNode for the root departments, which recurses through child
 * departments and calls AppendDeptNode to attach each department's users. Every created node is
 * written back into its row, so the search can select the node for a matching user row and expand
 * all its ancestors. Tree selections are forwarded through the control's AfterSelect event.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Helper;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 部门人员控件
    /// </summary>
    public partial class UCUserDept : UserControl
    {
        /// <summary>
        /// 部门数据
        /// </summary>
        DataSet dsDept = null;
        /// <summary>
        /// 部门用户数据
        /// </summary>
        DataSet dsDeptUser = null;
        /// <summary>
        /// 点击节点事件
        /// </summary>
        public event EventHandler<TreeViewEventArgs> AfterSelect;

        public UCUserDept()
        {
            this.InitializeComponent();
            dsDept = null;
            dsDeptUser = null;
            this.LinkHandle();
        }

        /// <summary>
        /// 关联事件
        /// </summary>
        void LinkHandle()
        {
            this.gv_user.AfterSelect += TreeView_AfterSelect;
        }

        /// <summary>
        /// 点击节点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (AfterSelect != null)
            {
                AfterSelect(this, e);
            }
        }

        /// <summary>
        /// 添加部门子节点
        /// </summary>
        /// <param name="root">父级节点</param>
        /// <param name="parentCode">父级部门编号</param>
        void AppendDeptUserNode(TreeNode root, string parentCode)
        {
            string where = null;

            // The parent filter is written to match the column's type: for parentCode "12" a
            // numeric BC_CODE gives BC_PARENT =12, otherwise BC_PARENT ='12'. A null or empty
            // parentCode selects top-level departments, where BC_PARENT is null or '-1'.
            if (this.dsDept.Tables[0].Columns["BC_CODE"].DataType == typeof(decimal) || this.dsDept.Tables[0].Columns["BC_CODE"].DataType == typeof(int))
            {
                where = string.IsNullOrEmpty(parentCode) ? string.Format("(BC_PARENT is null or BC_PARENT like '-1')") : string.Format("BC_PARENT ={0}", parentCode);//主节点
            }
            else
            {
                where = string.IsNullOrEmpty(parentCode) ? string.Format("(BC_PARENT is null or BC_PARENT like '-1')") : string.Format("BC_PARENT ='{0}'", parentCode);//主节点
            }

            // Departments at each level are sorted by name.
            DataRow[] rows = this.dsDept.Tables[0].Select(where, "BC_NAME asc");
            // A null root means the departments go straight into the tree's top level.
            TreeNodeCollection children = root == null ? this.gv_user.Nodes : root.Nodes;
            foreach (DataRow row in rows)
            {
                string deptCode = row["BC_CODE"].ToString();
                string deptName = row["BC_NAME"].ToString();
                TreeNode node = new TreeNode(deptName);
                string imgkey = "41x48-user_organization";
                node.ImageKey = imgkey;
                node.SelectedImageKey = imgkey;
                children.Add(node);
                // This needs the TreeNode column that LoadData adds, so these builders must not
                // run before it.
                row["TreeNode"] = node;
                // A department's users are attached before its sub-departments, so users are
                // listed first under each department. The recursion then goes as deep as the
                // department hierarchy.
                AppendDeptNode(node, deptCode);
                AppendDeptUserNode(node, deptCode);
            }
        }

        /// <summary>
        /// 添加用户部门子节点
        /// </summary>
        /// <param name="root">父级节点</param>
        /// <param name="parentCode">父级部门编号</param>
        void AppendDeptNode(TreeNode root, string parentCode)
        {
            // Users are matched by department id as a quoted string and ordered by their sort id.
            DataRow[] rows = this.dsDeptUser.Tables[0].Select(string.Format("XDESIGNUIDEPARTID='{0}'", parentCode), "XDESIGNUISORTID asc");
            foreach (DataRow row in rows)
            {
                string loginName = row["XDESIGNUIUSER"].ToString();
                string userName = row["XDESIGNUIUNAME"].ToString();
                TreeNode node = new TreeNode(userName);
                string imgKey = "user";
                node.ImageKey = imgKey;
                node.SelectedImageKey = imgKey;
                // User nodes carry the login name in Tag, and department nodes have no Tag, so
                // AfterSelect handlers can tell the two apart.
                node.Tag = loginName;
                root.Nodes.Add(node);
                // Saves the node in its row, which the search uses to select a user found by its
                // row.
                row["TreeNode"] = node;
            }
        }

        /// <summary>
        /// 加载部门数据
        /// </summary>
        public void LoadData()
        {
            string msg = null;
            this.dsDept = DataUtility.GetDeptData(ref msg);
            // Both fetches share one msg variable, and the later call may overwrite the earlier
            // call's text.
            this.dsDeptUser = DataUtility.GetDeptUsers(ref msg);
            if (this.dsDept != null)
            {
                this.dsDept.Tables[0].Columns.Add("TreeNode", typeof(TreeNode));
            }
            if (this.dsDeptUser != null)
            {
                this.dsDeptUser.Tables[0].Columns.Add("TreeNode", typeof(TreeNode));
                this.dsDeptUser.Tables[0].Columns.Add("Node", typeof(string));
                foreach (DataRow row in this.dsDeptUser.Tables[0].Rows)
                {
                    row["XDESIGNUIUSER"] = row["XDESIGNUIUSER"].ToString();
                }
            }
            // If either table could not be loaded, the tree is left unbuilt and no message is
            // shown.
            if (this.dsDept == null || this.dsDeptUser == null)
            {
                return;
            }
            this.gv_user.BeginUpdate();
            // A null node and a null code start the build at the top-level departments.
            this.AppendDeptUserNode(null, null);
            // Selecting the first root raises the tree's AfterSelect, which this control forwards
            // to its own subscribers.
            if (this.gv_user.Nodes.Count > 0)
            {
                this.gv_user.Nodes[0].Expand();
            }
            if (this.gv_user.Nodes.Count > 0)
            {
                this.gv_user.SelectedNode = this.gv_user.Nodes[0];
            }
            this.gv_user.EndUpdate();
        }

        /// <summary>
        /// 转义LIKE模式中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeLikeValue(string value)
        {
            // Wraps [, ], % and * in brackets so they match literally and doubles single quotes
            // for the filter literal. For example, a%b's becomes a[%]b''s.
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '%' || c == '*')
                {
                    sb.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 输入框短路按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tb_name_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.btnSearch_Click(this.btnSearch, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 查询按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Asterisks are removed and blank input returns early, so an empty pattern never
            // matches every user.
            string name = this.tb_name.Text.Trim().Replace("*", "");
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (this.dsDeptUser != null)
            {
                // The display name uses the escaped LIKE pattern. The login is compared for
                // equality, so only its quotes are doubled.
                DataRow[] rows = this.dsDeptUser.Tables[0].Select(string.Format(" XDESIGNUIUNAME like '%{0}%' or XDESIGNUIUSER='{1}'", EscapeLikeValue(name), name.Replace("'", "''")));
                if (rows.Length > 0)
                {
                    this.gv_user.CollapseAll();
                    foreach (DataRow dr in rows)
                    {
                        // Picks the first filtered row whose name contains the text
                        // case-insensitively or whose login equals it.
                        if (dr["XDESIGNUIUNAME"].ToString().IndexOf(name, StringComparison.OrdinalIgnoreCase) > -1 || name.Equals(dr["XDESIGNUIUSER"].ToString(), StringComparison.OrdinalIgnoreCase) || name.Equals(dr["XDESIGNUIUSER"].ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            this.gv_user.SelectedNode = dr["TreeNode"] as TreeNode;
                            break;
                        }
                    }

                    // CollapseAll ran just before, so every ancestor is collapsed. The loop
                    // expands each of them up to the root, because departments can nest to any
                    // depth.
                    if (this.gv_user.SelectedNode != null && this.gv_user.SelectedNode.Parent != null && !this.gv_user.SelectedNode.Parent.IsExpanded)
                    {
                        TreeNode root = this.gv_user.SelectedNode.Parent;
                        while (root != null)
                        {
                            root.Expand();
                            root = root.Parent;
                        }
                    }
                }
                else
                {
                    BIMHelper.ShowMessage(string.Format("找不到对应的人员:{0}!", name));
                }
            }
        }
    }
}
