/*
 * Rebuilds the flattened catalog tree on every call. A handle returned by LocateByValue therefore
 * stays valid only while the tree is unchanged before SetFocusedRowHandle uses it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 设计树的整体视图：按值查找节点（行号为节点在树中的先序序号），并定位到该节点。
    /// 字段 GotoNodeFullPath 为节点的目录路径。
    /// </summary>
    public static class DesignFullView
    {
        /// <summary>
        /// LocateByValue returns this when nothing matches, and SetFocusedRowHandle ignores it
        /// because it is negative.
        /// </summary>
        public const int InvalidRowHandle = -1;

        public static int LocateByValue(string fieldName, string value)
        {
            List<TreeNode> nodes = GetNodes();
            for (int i = 0; i < nodes.Count; i++)
            {
                // The first match wins, compared ignoring case; a null value matches only a node
                // whose field value is null.
                if (string.Equals(GetValue(nodes[i], fieldName), value, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return InvalidRowHandle;
        }

        public static void SetFocusedRowHandle(int rowHandle)
        {
            List<TreeNode> nodes = GetNodes();
            // Handles out of range, including InvalidRowHandle, do nothing.
            if (rowHandle < 0 || rowHandle >= nodes.Count) return;
            TreeNode node = nodes[rowHandle];
            node.TreeView.SelectedNode = node;
            node.EnsureVisible();
        }

        private static string GetValue(TreeNode node, string fieldName)
        {
            if (fieldName == "GotoNodeFullPath")
            {
                return BIMDesignPanel.Instance.GetDirectoryPath(node);
            }
            return PublicDataExchange.ItemDataNode(node, fieldName);
        }

        private static List<TreeNode> GetNodes()
        {
            List<TreeNode> nodes = new List<TreeNode>();
            // With no panel or tree the list is empty, so LocateByValue returns InvalidRowHandle.
            if (BIMDesignPanel.Instance != null && BIMDesignPanel.Instance.CatalogTreeView != null)
            {
                AddNodes(BIMDesignPanel.Instance.CatalogTreeView.Nodes, nodes);
            }
            return nodes;
        }

        private static void AddNodes(TreeNodeCollection collection, List<TreeNode> nodes)
        {
            // Parents come before their children. For example, root A with children B and C, and D
            // under B, yields A, B, D, C, so D has handle 2.
            foreach (TreeNode node in collection)
            {
                nodes.Add(node);
                AddNodes(node.Nodes, nodes);
            }
        }
    }
}
