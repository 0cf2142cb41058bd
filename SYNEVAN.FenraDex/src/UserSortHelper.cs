/*
 * Stores each catalog's last sort choice in an XML DataSet under the design directory and reorders
 * a catalog tree node's children with a DataView sort. UserSort loads that DataSet lazily, first
 * migrating an older file name, or builds an empty "cat" table when no file exists. The read and
 * save methods find rows by CatalogID while holding a lock on the save-path string.
 * SortByUserLastSort loads the saved choice into the node's tag and turns it into a sort
 * expression for SortChildTreeNodes. That method always places catalogs before files and can save
 * the tag back afterwards.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    public static class UserSortHelper
    {
        /// <summary>
        /// Stored as an int in the LastSortType column.
        /// </summary>
        public enum SortType
        {
            /// <summary>
            /// 不排序
            /// </summary>
            None = 0,
            /// <summary>
            /// 按名称
            /// </summary>
            ByFileName = 1,
            /// <summary>
            /// 按文件类型
            /// </summary>
            ByFileType = 2,
            /// <summary>
            /// 按时间
            /// </summary>
            ByTime = 3,
        }
        /// <summary>
        /// The save path also serves as the lock object for reading and saving rows.
        /// </summary>
        static string usSaveFile = Path.Combine(BIMHelper.DesignDirectory, "UserSortOrder.xml");
        static DataSet ds = null;
        internal static DataSet UserSort 
        {
            get
            {
                if(ds==null)
                {
                    #region 转移原文件
                    // The old file is copied only when no new file exists yet, and is then deleted
                    // either way, so an existing new file wins.
                    string oldFile = Path.Combine(BIMHelper.DesignDirectory, "UserSort.xml");
                    if (File.Exists(oldFile))
                    {
                        if (!File.Exists(usSaveFile))
                        {
                            FileService.CopyFile(oldFile, usSaveFile, true);
                        }
                        FileService.DeleteFile(oldFile);
                    }
                    #endregion

                    ds = new DataSet();
                    ds.DataSetName = "UserSort";
                    if (File.Exists(usSaveFile))
                    {
                        // ReadSchema restores the column types that SaveCatalogNodeLastSort writes
                        // with WriteSchema. The code then uses Tables[0] as the "cat" table.
                        ds.ReadXml(usSaveFile, XmlReadMode.ReadSchema);
                    }
                    else
                    {
                        DataTable dt = new DataTable();
                        dt.TableName = "cat";
                        dt.Columns.Add("CatalogID",typeof(int));
                        dt.Columns.Add("SortByNameOrder", typeof(string));
                        dt.Columns.Add("SortByTypeOrder", typeof(string));
                        dt.Columns.Add("LastSortType", typeof(int));
                        ds.Tables.Add(dt);
                    }
                }
                return ds;
            }
        }

        /// <summary>
        /// The tag's fields are overwritten only when a row for its CatalogID exists; otherwise the
        /// tag keeps its current values. The CatalogID value is formatted straight into the Select
        /// filter expression.
        /// </summary>
        internal static void GetCatalogNodeLastSort(ref BIMDesignPanel.DesignNodeTag catalogNodeTag)
        {
            lock (usSaveFile)
            {
                DataRow[] dra = UserSort.Tables[0].Select(string.Format("CatalogID = {0}", catalogNodeTag.CatalogDataRow["CatalogID"]));
                if (dra.Length != 0)
                {
                    catalogNodeTag.SortByNameOrder = dra[0]["SortByNameOrder"].ToString();
                    catalogNodeTag.SortByTypeOrder = dra[0]["SortByTypeOrder"].ToString();
                    catalogNodeTag.LastSortType = (SortType)Convert.ToInt32(dra[0]["LastSortType"].ToString());
                }
            }
        }
        /// <summary>
        /// 保存当前目录的最后排序方式
        /// </summary>
        internal static void SaveCatalogNodeLastSort(BIMDesignPanel.DesignNodeTag catalogNodeTag)
        {
            // Updates the catalog's row if it exists, otherwise adds one, then rewrites the whole
            // DataSet to the XML file on every call.
            lock (usSaveFile)
            {
                DataRow dr = null;

                DataRow[] dra = UserSort.Tables[0].Select(string.Format("CatalogID = {0}", catalogNodeTag.CatalogDataRow["CatalogID"]));
                if (dra.Length != 0)
                {
                    dr = dra[0];
                }
                else
                {
                    // The new row is added with empty fields, and all four columns are filled just
                    // below.
                    dr = UserSort.Tables[0].NewRow();
                    UserSort.Tables[0].Rows.Add(dr);
                }

                dr["CatalogID"] = Convert.ToInt32(catalogNodeTag.CatalogDataRow["CatalogID"]);
                dr["SortByNameOrder"] = catalogNodeTag.SortByNameOrder;
                dr["SortByTypeOrder"] = catalogNodeTag.SortByTypeOrder;
                dr["LastSortType"] = (int)catalogNodeTag.LastSortType;

                UserSort.WriteXml(usSaveFile, XmlWriteMode.WriteSchema);
            }
        }
        /// <summary>
        /// 按照目录上一次保存的顺序进行排序
        /// </summary>
        /// <param name="catalogNode"></param>
        internal static void SortByUserLastSort(TreeNode catalogNode)
        {
            BIMDesignPanel.DesignNodeTag catalogNodeTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;

            GetCatalogNodeLastSort(ref catalogNodeTag);

            // Nothing is sorted when no sort type was saved or both stored order strings are
            // empty.
            if (catalogNodeTag.LastSortType == SortType.None) return;
            if (string.IsNullOrEmpty(catalogNodeTag.SortByNameOrder) && string.IsNullOrEmpty(catalogNodeTag.SortByTypeOrder)) return;

            if (catalogNodeTag.LastSortType == SortType.ByFileType)
            {
                // The stored order strings serve as DataView sort directions. Type sorting uses
                // SortByTypeOrder for the extension and then SortByNameOrder for the time, giving,
                // for example, "fileExt ASC,time DESC".
                SortChildTreeNodes(catalogNode, string.Format("fileExt {0},time {1}", catalogNodeTag.SortByTypeOrder, catalogNodeTag.SortByNameOrder), false);
            }
            else if (catalogNodeTag.LastSortType == SortType.ByFileName)
            {
                SortChildTreeNodes(catalogNode, string.Format("nodeName {0}", catalogNodeTag.SortByNameOrder), false);
            }
            else if (catalogNodeTag.LastSortType == SortType.ByTime)
            {
                // Time sorting also takes its direction from SortByNameOrder.
                SortChildTreeNodes(catalogNode, string.Format("time {0}", catalogNodeTag.SortByNameOrder), false);
            }
        }
        /// <summary>
        /// 对子节点排序
        /// </summary>
        /// <param name="catalogNode"></param>
        /// <param name="sortString"></param>
        /// <param name="saveUserSort"></param>
        internal static void SortChildTreeNodes(TreeNode catalogNode, string sortString, bool saveUserSort)
        {
            // Every sort key goes after "isCatalog desc", so catalogs (1) stay above files (0).
            // For example, "nodeName ASC" becomes "isCatalog desc,nodeName ASC".
            BIMDesignPanel.DesignNodeTag catalogNodeTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("isCatalog desc");
                if (!string.IsNullOrEmpty(sortString))
                {
                    sb.Append(",");
                    sb.Append(sortString);
                }

                // Repainting is suspended during the rebuild, and the finally block always calls
                // EndUpdate to resume it.
                catalogNode.TreeView.BeginUpdate();

                using (DataTable dt = new DataTable())
                {
                    dt.Columns.Add("nodeName");
                    dt.Columns.Add("isCatalog", typeof(long));
                    dt.Columns.Add("fileExt", typeof(string));
                    dt.Columns.Add("treeNode", typeof(TreeNode));
                    dt.Columns.Add("time", typeof(DateTime));
                    foreach (TreeNode t in catalogNode.Nodes)
                    {
                        BIMDesignPanel.DesignNodeTag nodeTag = t.Tag as BIMDesignPanel.DesignNodeTag;
                        // Only children that carry a DesignNodeTag enter the table, and the
                        // rebuild below re-adds only those.
                        if (nodeTag == null) continue;
                        DataRow dr = dt.NewRow();
                        dr["nodeName"] = BIMHelper.GetText(t);
                        // A node without a FileDataRow counts as a catalog and gets an empty
                        // extension.
                        dr["isCatalog"] = nodeTag.FileDataRow == null ? 1 : 0;
                        dr["fileExt"] = nodeTag.FileDataRow == null ? "" : Path.GetExtension(t.Text);
                        dr["treeNode"] = t;
                        // Time stays DBNull when the tag has neither a file row nor a catalog row.
                        if (nodeTag.FileDataRow != null || nodeTag.CatalogDataRow != null)
                        {
                            dr["time"] = nodeTag.FileDataRow != null ? nodeTag.FileDataRow["UpdateTime"] : nodeTag.CatalogDataRow["UpdateTime"];
                        }
                        dt.Rows.Add(dr);
                    }
                    dt.DefaultView.Sort = sb.ToString();

                    // The same TreeNode objects are re-added in the view's order, so their own
                    // children and state are kept.
                    catalogNode.Nodes.Clear();
                    foreach (DataRowView dr in dt.DefaultView)
                    {
                        TreeNode tn = dr["treeNode"] as TreeNode;
                        catalogNode.Nodes.Add(tn);
                    }
                }
            }
            finally
            {
                catalogNode.TreeView.EndUpdate();
                // When saveUserSort is true, the tag is saved even if the sort above threw.
                if (saveUserSort)
                {
                    SaveCatalogNodeLastSort(catalogNodeTag);
                }
            }
        }
    }
}
