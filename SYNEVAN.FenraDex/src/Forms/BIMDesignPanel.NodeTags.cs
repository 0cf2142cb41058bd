/*
 * Defines the tag object that each node of the BIM design panel's catalog tree carries, tying a
 * TreeNode to the database rows behind it (catalog, file, page, view, workflow task and others).
 * Accessors read IDs, types, lock state and flags from whichever row is set. When the row lacks
 * the answer, they climb the node's parents, as GetParentNodeType, GetCatalogType and
 * GetCatalogTag do, or ask BIMHelper to resolve it from the tree. For spec catalogs in the base
 * edition, it loads the team's users on a thread-pool thread and writes them into the node's text
 * and tooltip back on the UI thread. Most accessors return -1 or null when their row is not set.
 */
using System;
using System.Data;
using System.Runtime;
using System.Windows.Forms;
using System.Reflection;
using System.Data.SqlClient;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using AcCom = Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.Properties;
using System.Windows.Forms.VisualStyles;
using Newtonsoft.Json.Serialization;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Which row fields are set decides the kind of node: catalog nodes carry CatalogDataRow
        /// and file nodes carry FileDataRow, and many members branch on exactly those two.
        /// </summary>
        public class DesignNodeTag
        {
            /// <summary>
            /// Set only by the constructor; the TreeNode property exposes it read-only.
            /// </summary>
            System.Windows.Forms.TreeNode m_TreeNode = null;
            public System.Data.DataRow CatalogDataRow = null;
            public System.Data.DataRow FileDataRow = null;
            public System.Data.DataRow PageDataRow = null;
            public System.Data.DataRow PrjDataViewRow = null;
            public System.Data.DataRow WFTaskDataRow = null;
            public System.Data.DataRow WFFileDataRow = null;
            public Boolean IsViewDataRow = false;
            public System.Data.DataRow OpGroupDataRow = null;
            public PermissionInfo ViewPermission = null;
            public string SortByNameOrder = null;
            public string SortByTypeOrder = null;
            public UserSortHelper.SortType LastSortType = UserSortHelper.SortType.None;
            public System.Data.DataTable SubCatalogs = null;
            public System.Data.DataTable SubFiles = null;

            public System.Windows.Forms.TreeNode TreeNode
            {
                get { return m_TreeNode; }
            }

            /// <summary>
            /// Registers itself as the node's Tag, so code holding only the TreeNode can get back
            /// to this object through "node.Tag as DesignNodeTag", which every parent walk in this
            /// class relies on. A null node is accepted and simply leaves TreeNode null.
            /// </summary>
            public DesignNodeTag(System.Windows.Forms.TreeNode treeNode)
            {
                m_TreeNode = treeNode;

                if (treeNode != null)
                    treeNode.Tag = this;
            }

            public string Title
            {
                get
                {
                    if (TreeNode == null) return null;

                    // The catalog row's Title is preferred because ShowTeamUsers rewrites the node
                    // text with a user suffix. For example, title "A" is displayed as "A【 …】", so
                    // the node text is not the bare title for such nodes.
                    if (CatalogDataRow != null)
                        return CatalogDataRow["Title"].ToString();
                    else
                        return TreeNode.Text;
                }
                set
                {
                    // For catalog nodes, the node text and the row are both updated. For spec
                    // catalogs, ShowTeamUsers then re-applies the user suffix to the new title,
                    // using the cached users. Unlike the getter, this branch does not check
                    // TreeNode for null.
                    if (CatalogDataRow != null)
                    {
                        TreeNode.Text = value;
                        CatalogDataRow["Title"] = value;

                        if (IsSpecCatalog)
                            ShowTeamUsers();
                    }
                    else
                    {
                        TreeNode.Text = value;
                    }
                }
            }

            /// <summary>
            /// Cached result of the vBIMUsers view. It is written by GetTeamUsers on a thread-pool
            /// thread and read on the UI thread inside ShowTeamUsers.
            /// </summary>
            private System.Data.DataSet m_Team_Users = null;

            public System.Data.DataSet GetTeamUsers()
            {
                return GetTeamUsers(GetTaskId());
            }

            /// <summary>
            /// Queries only while the node is a spec catalog. For any other node, it returns
            /// whatever is already cached, which stays null unless an earlier query ran.
            /// </summary>
            private System.Data.DataSet GetTeamUsers(int taskid)
            {
                if (IsSpecCatalog)
                {
                    ParameterBuilder pb = new ParameterBuilder();
                    pb.AddParameter(ParameterKeys.TASKID, taskid);

                    m_Team_Users = DataService.OpenDataView("vBIMUsers", pb.GlobalParams);
                }

                return m_Team_Users;
            }


            public void ShowTeamUsers()
            {
                ShowTeamUsers(false);
            }
            public void RefreshTeamUsers()
            {
                ShowTeamUsers(true);
            }

            /// <summary>
            /// Does nothing outside the base edition. Otherwise it acts only for a spec catalog
            /// whose catalog type is 2 (design work area) and whose node sits in the singleton
            /// panel's CatalogTreeView.
            /// </summary>
            public void ShowTeamUsers(bool isReload)
            {
                if (BIMConfig.IsFenraDexBaseVersion)
                {
                    if (this.IsSpecCatalog
                        && this.TreeNode.TreeView != null
                        && this.GetCatalogType() == 2
                        && BIMDesignPanel.Instance != null
                        && this.TreeNode.TreeView == BIMDesignPanel.Instance.CatalogTreeView)
                    {
                        // The task id is read before queuing, so the tree walk inside GetTaskId
                        // runs on the UI thread rather than on the worker.
                        int taskid = this.GetTaskId();
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object state)
                        {
                            // isReload forces a fresh query. Otherwise, a cached user set is
                            // reused and only the node text and tooltip are rebuilt.
                            if (isReload
                                || m_Team_Users == null)
                                this.GetTeamUsers(taskid);

                            // Controls must be changed on the thread that owns them, so the text
                            // and tooltip updates are marshalled back with BeginInvoke. The worker
                            // does not wait for them, and nothing runs if the node has left its
                            // tree by then.
                            if (this.TreeNode.TreeView != null)
                                this.TreeNode.TreeView.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
                                {
                                    string teamUsersTip = null;
                                    string tip = BIMHelper.CreateTeamUserRoleTypes(m_Team_Users, out teamUsersTip);

                                    string teamUsersText = " " + teamUsersTip;
                                    // The text is rebuilt from the row's Title, not from the
                                    // current text, so repeated calls replace the bracketed suffix
                                    // instead of stacking it.
                                    this.TreeNode.Text = this.CatalogDataRow["Title"]?.ToString() + "【" + teamUsersText + "】";

                                    this.TreeNode.ToolTipText = tip;
                                }));
                        }));
                    }
                }
            }

            /// <summary>
            /// Returns null when there is no catalog row or its table has no NodeType column; a
            /// DBNull value gives an empty string.
            /// </summary>
            public string GetCatalogNodeType()
            {
                string nodeType = null;

                if (this.CatalogDataRow != null)
                {
                    if(CatalogDataRow.Table.Columns.Contains("NodeType"))
                        nodeType = CatalogDataRow["NodeType"].ToString();
                }

                return nodeType;
            }

            /// <summary>
            /// Climbs parents until some catalog row supplies a NodeType, so a file node under a
            /// spec catalog reports the spec catalog's type. A root node with no type yields
            /// BIMNodeType.Project.
            /// </summary>
            public string GetParentNodeType()
            {
                string nodeType = GetCatalogNodeType();

                if (string.IsNullOrEmpty(nodeType))
                {
                    if (TreeNode.Parent == null)
                        return BIMNodeType.Project;
                    else
                    {
                        DesignNodeTag parentTag = TreeNode.Parent.Tag as DesignNodeTag;

                        return parentTag.GetParentNodeType();
                    }
                }
                else
                    return nodeType;
            }

            public bool IsSpecCatalog
            {
                get
                {
                    return CatalogDataRow != null && GetCatalogNodeType() == BIMNodeType.SpecCatalog;
                }
            }

            public bool IsPhaseCatalog
            {
                get
                {
                    return CatalogDataRow != null && GetCatalogNodeType() == BIMNodeType.PhaseCatalog;
                }
            }

            public bool IsVirtualCatalog
            {
                get
                {
                    // Reads the Virtual column without checking that it exists. CheckIsVirtual
                    // performs the same test but returns false when the column is missing.
                    return CatalogDataRow != null && CatalogDataRow["Virtual"].ToString() == "1";
                }
            }


            public bool IsEmptyCatalogRow
            {
                get
                {
                    // A null FileCount value is treated as zero, so such a
                    // catalog counts as empty.
                    return CatalogDataRow != null && (CatalogDataRow["FileCount"] == DBNull.Value || !(Convert.ToInt32(CatalogDataRow["FileCount"]) > 0));
                }
            }

            /// <summary>
            /// 判断图目录是否是空的（图纸下是否有文件）
            /// </summary>
            public bool IsEmptyFileRow
            {
                get
                {
                    // False when there is no file row; true when FileCountInPage is zero or less.
                    return FileDataRow != null && !(Convert.ToInt32(FileDataRow["FileCountInPage"]) > 0);
                }
            }
            public int GetCatalogID()
            {
                return GetCatalogID(false);
            }

            /// <summary>
            /// For a catalog row, ID is used; for a file row, its CatalogID is used; with neither,
            /// the result is -1. A value of 0 or less from either row is resolved through
            /// FindCatalogID unless isSelfId is true. For example, a catalog row with ID 0 returns
            /// 0 when isSelfId is true, and the tree-derived ID when it is false.
            /// </summary>
            public int GetCatalogID(bool isSelfId)
            {
                int catalogID = -1;

                if (CatalogDataRow != null)
                {
                    catalogID = Convert.ToInt32(CatalogDataRow["ID"]);
                }
                else if (FileDataRow != null)
                {
                    catalogID = Convert.ToInt32(FileDataRow["CatalogID"]);
                }

                if ((CatalogDataRow != null || FileDataRow != null) && catalogID <= 0 && !isSelfId)
                {
                    catalogID = FindCatalogID();
                }

                return catalogID;
            }

            /// <summary>
            /// An empty or DBNull KeyValue is normalised to null, so callers need only test for
            /// null.
            /// </summary>
            public string GetKeyValue()
            {
                string keyValue = null;
                if (CatalogDataRow != null)
                {
                    keyValue = CatalogDataRow["KeyValue"].ToString();
                }

                return string.IsNullOrEmpty(keyValue) ? null : keyValue;
            }

            /// <summary>
            /// An empty or DBNull Creator is normalised to null in the same way as GetKeyValue.
            /// </summary>
            public string GetCatalogCreator()
            {
                string creator = null;
                if (CatalogDataRow != null)
                {
                    creator = CatalogDataRow["Creator"].ToString();
                }

                return string.IsNullOrEmpty(creator) ? null : creator;
            }

            public int GetCatalogType()
            {
                //return 0: 校审编匠区，1：设计参考区，2：设计工作区，3：图面校审区，4：文档校审区
                int nodeType = -1;
                // A file node has no CategoryID of its own, so it takes its parent's type. The
                // recursion continues until a catalog row is reached, and a node with neither row
                // returns -1.
                if (CatalogDataRow != null)
                {
                    nodeType = Convert.ToInt32(CatalogDataRow["CategoryID"]);
                }
                else if (FileDataRow != null)
                {
                    DesignNodeTag parentNodeTag = this.TreeNode.Parent.Tag as DesignNodeTag;
                    nodeType = parentNodeTag.GetCatalogType();
                }
                return nodeType;
            }

            /// <summary>
            /// 图纸文件的扩展名过滤
            /// </summary>
            public const string TAG_DWG = ".dwg";

            /// <summary>
            /// 发起校审时关联的文件ID和名称（未关联时为 null）
            /// </summary>
            public System.Collections.Generic.List<string> SubmitIds = null;
            public System.Collections.Generic.List<string> SubmitNames = null;

            /// <summary>
            /// Returns a fresh empty list while SubmitNames is unset, so items added to that
            /// returned list are not kept on the tag.
            /// </summary>
            public System.Collections.Generic.List<string> GetSubmitNames()
            {
                return SubmitNames ?? new System.Collections.Generic.List<string>();
            }

            /// <summary>
            /// 节点所在的根节点
            /// </summary>
            public System.Windows.Forms.TreeNode RootNode
            {
                get
                {
                    // Returns the node itself when it is already a root, and null when the tag has
                    // no node.
                    System.Windows.Forms.TreeNode node = TreeNode;
                    while (node != null && node.Parent != null)
                        node = node.Parent;
                    return node;
                }
            }

            /// <summary>
            /// 节点所在目录的标记
            /// </summary>
            public DesignNodeTag GetCatalogTag()
            {
                // Starts at the parent, so a catalog node gets its nearest enclosing catalog
                // rather than itself. Returns null when no ancestor carries a catalog row.
                System.Windows.Forms.TreeNode node = TreeNode == null ? null : TreeNode.Parent;
                while (node != null)
                {
                    DesignNodeTag tag = node.Tag as DesignNodeTag;
                    if (tag != null && tag.CatalogDataRow != null)
                        return tag;
                    node = node.Parent;
                }
                return null;
            }

            /// <summary>
            /// 文件名
            /// </summary>
            public string GetFileName()
            {
                return TreeNode == null ? null : TreeNode.Text;
            }

            public int GetFileID()
            {
                int fileID = -1;

                // -1 when this is not a file node.
                if (FileDataRow != null)
                {
                    fileID = Convert.ToInt32(FileDataRow["ID"]);
                }

                return fileID;
            }

            public int GetVersionNo()
            {
                int versionNo = -1;

                if (FileDataRow != null)
                {
                    versionNo = Convert.ToInt32(FileDataRow["VersionNo"]);
                }

                return versionNo;
            }

            public string GetLocker()
            {
                string locker = null;

                // A DBNull Locker becomes an empty string, so null here only means that there is
                // no file row.
                if (FileDataRow != null)
                {
                    locker = FileDataRow["Locker"].ToString();
                }

                return locker;
            }

            public bool IsLocked()
            {
                bool isLocked = false;

                if (FileDataRow != null)
                {
                    // Only the exact string "1" counts as locked; any other value, including
                    // DBNull, reads as unlocked.
                    isLocked = FileDataRow["IsLocked"].ToString() == "1";
                }

                return isLocked;
            }

            public string GetFileAffixID()
            {
                string fileID = null;

                if (FileDataRow != null)
                {
                    fileID = FileDataRow["AFFIXID"].ToString();
                }

                return fileID;
            }

            public int GetFileVersionNo()
            {
                int fileVersion = -1;

                if (FileDataRow != null)
                {
                    fileVersion = Convert.ToInt32(FileDataRow["VersionNo"]);
                }

                return fileVersion;
            }


            public int GetWorkItemID()
            {
                int workItemID = -1;

                // The ID is extracted by BIMHelper from the workflow task row; the result is -1
                // when no task row is attached.
                if (WFTaskDataRow != null)
                {
                    workItemID = BIMHelper.GetWorkItemID(WFTaskDataRow);
                }

                return workItemID;
            }

            public bool CheckIsVirtual()
            {
                if (CatalogDataRow != null)
                {
                    if (CatalogDataRow.Table.Columns.Contains("Virtual"))
                        return (CatalogDataRow["Virtual"].ToString() == "1");
                }

                return false;
            }

            //寻找当前CatalogDataRow的上层ID
            public int FindCatalogID()
            {
                return BIMHelper.FindCatalogID(m_TreeNode);
            }

            public int GetDrawType()
            {
                //"DrawType",0圈单图纸，1指定命名非圈单，2已被删除的圈单
                string drawType = null;
                
                // Requires FileDataRow to be set, since the column check reads its table without a
                // null test.
                if (FileDataRow.Table.Columns.Contains("DrawType"))
                {
                    drawType = FileDataRow["DrawType"].ToString();
                }
                else
                {
                    // When the loaded row lacks DrawType, the file is fetched again by ID and the
                    // fetched row replaces FileDataRow, so later calls find the column directly.
                    // If nothing comes back, drawType stays null and 0 is returned.
                    DataSet ds = DataUtility.GetFileData3(this.GetFileID());

                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        FileDataRow = ds.Tables[0].Rows[0];

                        drawType = FileDataRow["DrawType"].ToString();
                    }
                }

                return string.IsNullOrEmpty(drawType) ? 0 : Convert.ToInt32(drawType);
            }

            /// <summary>
            /// 判断是不是已被删除的圈单图纸
            /// </summary>
            public bool IsDeletedPlotFile()
            {
                // Because of &&, GetDrawType and its possible database fetch run only for nodes
                // whose catalog type is 9.
                return (GetCatalogType() == 9 && GetDrawType() == 2);
            }

            public int GetTaskId()
            {
                // Resolved by BIMHelper from the tree node rather than from this tag's rows.
                return BIMHelper.GetTaskId(m_TreeNode);
            }

            public int GetSpecTaskID()
            {
                int taskId = 0;

                // Looks up the spec node through the singleton panel, so Instance must be set.
                // Returns 0, not -1, when no spec node is found.
                System.Windows.Forms.TreeNode catalogNode = Instance.GetSpecNode(m_TreeNode);

                if (catalogNode != null)
                {
                    taskId = BIMHelper.GetTaskId(catalogNode);
                }

                return taskId;
            }

            /// <summary>
            /// 返回（目录）会签审签区
            /// </summary>
            public bool IsUserArcArea
            {
                get
                {
                    // Like the other area flags, this goes through GetCatalogType, so a file node
                    // answers for the catalog it sits in.
                    return GetCatalogType() == 91;
                }
            }

            /// <summary>
            /// 返回（目录）会签审签区
            /// </summary>
            public bool IsPlotArea
            {
                get
                {
                    // True for catalog type 9, the same type IsDeletedPlotFile requires.
                    return GetCatalogType() == 9;
                }
            }

            /// <summary>
            /// 返回（目录）已出图打印区
            /// </summary>
            public bool IsBuiltArea
            {
                get
                {
                    return GetCatalogType() == 8;
                }
            }

            /// <summary>
            /// 返回（目录）设计参考区
            /// </summary>
            public bool IsXrefArea
            {
                get
                {
                    return GetCatalogType() == 1;
                }
            }

            /// <summary>
            /// 返回（目录）设计工作区
            /// </summary>
            public bool IsWorkArea
            {
                get
                {
                    return GetCatalogType() == 2;
                }
            }

            public bool IsCheckArea
            {
                get
                {
                    // True for catalog type 4, the document review area in GetCatalogType's list.
                    return GetCatalogType() == 4;
                }
            }
        }
    }
}
