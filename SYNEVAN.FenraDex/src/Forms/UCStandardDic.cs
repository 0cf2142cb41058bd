/*
 * Shows the standard dictionary for a CAD version as a two-level tree and lets the user jump to an
 * entry by name or code. LoadData fetches the dictionary once, makes one folder node per type and
 * one child node per row, and stores each child node back in its row so the search can move from a
 * matching row to its node. Each child node's Tag holds its DataRow. Tree selections are re-raised
 * through the control's own AfterSelect event with the control as sender. Searches do nothing
 * until LoadData has set the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using SYNEVAN.FenraDex.Helper;
using System.Data;
using System.Text.RegularExpressions;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 标准字典控件
    /// </summary>
    public partial class UCStandardDic : UserControl
    {
        /// <summary>
        /// 标准字典
        /// </summary>
        DataSet dsDic = null;

        /// <summary>
        /// 点击节点事件
        /// </summary>
        public event EventHandler<TreeViewEventArgs> AfterSelect;

        /// <summary>
        /// Sets up the designer controls and forwards the tree's selection event; no data is loaded
        /// until LoadData is called.
        /// </summary>
        public UCStandardDic()
        {
            this.InitializeComponent();
            treeView.AfterSelect += TreeView_AfterSelect;
            dsDic = null;
        }

        /// <summary>
        /// Re-raises the tree's selection with this control as sender, so handlers see the user
        /// control rather than the inner TreeView.
        /// </summary>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (AfterSelect != null)
            {
                AfterSelect(this, e);
            }
        }

        /// <summary>
        /// 加载标准数据字典目录
        /// </summary>
        /// <param name="cadVersion">cad版本号</param>
        public void LoadData(string cadVersion)
        {
            // Every exit from this method calls EndUpdate after this BeginUpdate, including the
            // failure return, so the tree is never left suspended.
            this.treeView.BeginUpdate();

            string msg = null;
            this.dsDic = DataUtility.GetCadStandardDic(cadVersion, ref msg);
            if (this.dsDic == null)
            {
                this.treeView.EndUpdate();
                BIMHelper.ShowMessage("加载标准字典数据失败!\n" + msg);
                return;
            }
            // The added column links each row to its tree node; the search reads it to turn
            // filtered rows back into nodes.
            DataColumn dc = this.dsDic.Tables[0].Columns.Add("TreeNode", typeof(TreeNode));
            string typeName = null;
            string dicTypeName = null;
            // Groups rows by type name: the first row of a type creates its folder, and later rows
            // of the same type reuse it. Folders therefore appear in the order each type is first
            // seen.
            Dictionary<string, TreeNode> nodeDic = new Dictionary<string, TreeNode>();
            foreach (DataRow dr in this.dsDic.Tables[0].Rows)
            {
                typeName = dr[XDesignDBColumns.BCADSTANDARDDICTYPE].ToString();
                dicTypeName = dr[XDesignDBColumns.BCADSTANDARDDICDICTYPE].ToString();

                TreeNode node = null;
                if (nodeDic.ContainsKey(typeName))
                {
                    node = nodeDic[typeName];
                }
                else
                {
                    node = new TreeNode(typeName);
                    node.ImageKey = "folder_Closed";
                    node.SelectedImageKey = "openFolder";
                    this.treeView.Nodes.Add(node);
                    nodeDic.Add(typeName, node);
                }

                // For a dictionary type of "Wall" the key is "32x32-Layer_Wall". It is passed to
                // AppendIconWhenNoExist before any node uses it.
                string imgkey = "32x32-Layer_" + dicTypeName;

                BIMHelper.AppendIconWhenNoExist(this.imageList, imgkey);
                TreeNode tn = new TreeNode(dicTypeName);
                tn.Tag = dr;
                tn.ImageKey = imgkey;
                tn.SelectedImageKey = imgkey;
                dr["TreeNode"] = tn;
                tn.ToolTipText = dr[XDesignDBColumns.BCADSTANDARDDICDICDESC].ToString();
                node.Nodes.Add(tn);
            }

            this.treeView.EndUpdate();
        }

        /// <summary>
        /// 输入条件关键字短路事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tb_name_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as the button.
            if (e.KeyCode == Keys.Return)
            {
                this.btnSearch_Click(this.btnSearch, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 标准字典构件搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Asterisks are removed and the text is trimmed; blank input ends the search before
            // any filter is built.
            string name = this.tb_name.Text.Trim().Replace("*", "");
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (this.dsDic != null)
            {
                // Single quotes are doubled so a name such as O'Brien stays inside the filter
                // string literal; '%', '*', '[' and ']' are bracketed so they match literally.
                DataRow[] rows = this.dsDic.Tables[0].Select(string.Format(" BCADSTANDARDDICDICNAME like '%{0}%'", Regex.Replace(name.Replace("'", "''"), @"[\[\]%*]", "[$0]")));
                if (rows.Length > 0)
                {
                    this.treeView.CollapseAll();
                    // Among the LIKE matches, an exact name or code match is preferred over the
                    // first substring match.
                    this.treeView.SelectedNode = GetMatchTreeNode(rows, name);
                    // Entries sit one level under their folder, so expanding the direct parent is
                    // enough to show the selection.
                    if (this.treeView.SelectedNode != null && this.treeView.SelectedNode.Parent != null && !this.treeView.SelectedNode.Parent.IsExpanded)
                    {
                        this.treeView.SelectedNode.Parent.Expand();
                    }
                }
                else
                {
                    BIMHelper.ShowMessage(string.Format("找不到对应的构件:{0}!", name));
                }
            }
        }

        /// <summary>
        /// 获取匹配的树节点
        /// </summary>
        /// <param name="rows">构件数据行集合</param>
        /// <param name="value">构件名称</param>
        /// <returns></returns>
        TreeNode GetMatchTreeNode(DataRow[] rows, string value)
        {
            // Compares case-insensitively against both name and code and takes the first row that
            // equals either. Otherwise it falls back to the first row, which the caller guarantees
            // exists because it only calls with a non-empty array.
            TreeNode node = null;
            foreach (DataRow row in rows)
            {
                if (value.Equals(row[XDesignDBColumns.BCADSTANDARDDICDICNAME].ToString(), StringComparison.OrdinalIgnoreCase) || value.Equals(row[XDesignDBColumns.BCADSTANDARDDICDICCODE].ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    node = row["TreeNode"] as TreeNode;
                    break;
                }
            }
            if (node == null)
            {
                node = rows[0]["TreeNode"] as TreeNode;
            }
            return node;
        }
    }
}
