/*
 * Reads one column's value for a tree node from the rows stored in its DesignNodeTag; a null node,
 * or a tag of any other type, also yields an empty string.
 */
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public static class PublicDataExchange
    {
        /// <summary>
        /// 节点数据中某一项的值：依次在工作文件行、文件行、目录行中找该列，都没有时为空串
        /// </summary>
        public static string ItemDataNode(TreeNode node, string itemName)
        {
            BIMDesignPanel.DesignNodeTag tag = node == null ? null : node.Tag as BIMDesignPanel.DesignNodeTag;
            if (tag == null) return string.Empty;
            foreach (DataRow row in new DataRow[] { tag.WFFileDataRow, tag.FileDataRow, tag.CatalogDataRow })
            {
                if (row != null && row.Table.Columns.Contains(itemName))
                {
                    // The first row that has the column wins even if its cell is empty or DBNull,
                    // which gives an empty string; later rows are not consulted.
                    return row[itemName].ToString();
                }
            }
            return string.Empty;
        }
    }
}
