/*
 * Shows a lazily expanded tree of project nodes inside a WinForms user control, and lets the user
 * open, insert, upload, download and edit the files and data records attached to those nodes.
 * SaveOption reads the module's option JSON, and LoadData loads the flat node table into
 * m_DataSet. CreateChildNodes and CreateTreeNode then call each other to build every folder node
 * from that table, and each leaf gets a "###" placeholder so it can still be expanded. On
 * expansion, ExpandTreeNodes fetches and caches the node's data model in the row's DATA_SOURCE
 * column, and LoadDataNodes adds the data or file child nodes. Context menus read the image key
 * and cached row state to decide which actions to show, and the edit actions refresh through
 * RefreshTreeNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// TreeView树列表控件
    /// </summary>
    public class EZTreeViewPanel : UserControl
    {
        /// <summary>
        /// The image keys double as node-kind markers. IsFolderNode treats CAD and FOLDER keys as
        /// folder nodes, TryOpenFile excludes FILE nodes, and file children from LoadDataNodes
        /// instead carry their lower-cased extension as key.
        /// </summary>
        private static string CAD_IMAGE_KEY = "_CAD_";              // cad图纸图标Key
        private static string FOLDER_IMAGE_KEY = "_FOLDER_";        // 文件夹图标Key
        private static string FILE_IMAGE_KEY = "_FILE_";            // 文件图标Key
        /// <summary>
        /// A node whose only child has this text is treated as not yet loaded by IsNodeLoaded, and
        /// ExpandTreeNodes reloads it on first expansion.
        /// </summary>
        private static string LOADING_TEXT = "###";                 // 虚拟节点文本
        private DataModel m_DataModel;                              // 数据模型
        private FrmSearch m_FrmSearch;                              // 查询窗口
        private FrmSearch2 m_FrmSearch2;                            // 查询窗口2
        private DataModel m_AdvDataModel;                           // 高级搜索数据模型
        private FrmAdvResult m_FrmAdvResult;                        // 高级搜索结果窗口
        private BIMSession m_Session;                               // BIM平台集成会话管理
        private DataSet m_DataSet;                                  // 数据集
        private string m_DataID = null;                             // 数据标识
        /// <summary>
        /// Filled by SaveOption from the lower-cased option JSON, so its keys are lower-case.
        /// m_UIOption holds the nested UI part of it.
        /// </summary>
        private Dictionary<string, object> m_DataOption;            // 数据选项=包含界面选项和数据选项
        private Dictionary<string, object> m_UIOption;              // 界面选项
        private DataRow m_DataRow = null;                           // 原始数据
        private bool m_SetPrjValues = false;                        // 是否设置工程标准值
        private DataRow m_ArchBorrowModule = null;                  // 建筑专业借用模块
        /// <summary>
        /// Holds the DataRows picked for model borrowing. Rows are matched by reference when
        /// duplicates are skipped, and the same list instance is handed to the borrow dialogs.
        /// </summary>
        private List<DataRow> m_ArchFileList = new List<DataRow>(); // 建筑专业文件列表
        /// <summary>
        /// 数据集
        /// </summary>
        public DataSet DataSet
        {
            get { return m_DataSet; }
        }

        /// <summary>
        /// 树型视图对象
        /// </summary>
        public TreeView TreeView
        {
            get { return trvSolution; }
        }

        /// <summary>
        /// 数据标识
        /// </summary>
        public string DataID
        {
            get { return m_DataID; }
        }

        /// <summary>
        /// 编号字段名
        /// </summary>
        public string IDField
        {
            // This and the sibling field-name getters fall back to a DesignConst default when the
            // UI option has no entry. They read m_UIOption, so they need SaveOption to have run
            // first; before that the dictionary is null.
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_ID) ? m_UIOption[DesignConst.OPTION_FIELD_ID].ToString() : DesignConst.DATA_PK; }
        }

        /// <summary>
        /// 父编号字段名
        /// </summary>
        public string PIDField
        {
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_PARENTID) ? m_UIOption[DesignConst.OPTION_FIELD_PARENTID].ToString() : DesignConst.DATA_FK; }
        }

        /// <summary>
        /// 名称字段名
        /// </summary>
        public string NameField
        {
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_NAME) ? m_UIOption[DesignConst.OPTION_FIELD_NAME].ToString() : DesignConst.DATA_NAME; }
        }

        /// <summary>
        /// 图标字段名
        /// </summary>
        public string IconField
        {
            // Unlike most siblings, this returns null when the option is missing instead of a
            // default column name.
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_ICON) ? m_UIOption[DesignConst.OPTION_FIELD_ICON].ToString() : null; }
        }

        /// <summary>
        /// 树节点数据字段名
        /// </summary>
        public string DataIDField
        {
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_DATAID) ? m_UIOption[DesignConst.OPTION_FIELD_DATAID].ToString() : DesignConst.DATA_TAG; }
        }

        /// <summary>
        /// 查询标识
        /// </summary>
        public string SearchDataID
        {
            // Returns null when no search data ID is configured.
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_SEARCHDATAID) ? m_UIOption[DesignConst.OPTION_SEARCHDATAID].ToString() : null; }
        }

        /// <summary>
        /// 树节点的新建设置
        /// </summary>
        public string DataPermField
        {
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_PERM) ? m_UIOption[DesignConst.OPTION_FIELD_PERM].ToString() : DesignConst.DATA_PERM; }
        }

        /// <summary>
        /// 树节点的权限设置
        /// </summary>
        public string NodePermField
        {
            get { return m_UIOption.ContainsKey(DesignConst.OPTION_FIELD_NODEPERM) ? m_UIOption[DesignConst.OPTION_FIELD_NODEPERM].ToString() : DesignConst.DATA_NODEPERM; }
        }

        /// <summary>
        /// 是否建筑专业模型借用
        /// </summary>
        public bool IsArchBorrow
        {
            // Set by LoadData(DataRow): a non-null borrow module row switches node menus to
            // cmsArchBorrow and disables double-click actions.
            get { return m_ArchBorrowModule != null; }
        }

        /// <summary>
        /// 获取或设置工程标准值
        /// </summary>
        public bool SetPrjValues
        {
            get { return m_SetPrjValues; }
            set { m_SetPrjValues = value; }
        }

        /// <summary>
        /// 建筑专业借用Mode2
        /// </summary>
        public bool IsArchBorrow2
        {
            get
            {
                if (IsArchBorrow)
                {
                    // Mode 2 needs both the column to exist on the borrow module row and its value
                    // to equal OPTION_ARCH_BORROW_MODEL_2. Any other value, or a missing column,
                    // yields false.
                    return m_ArchBorrowModule.Table.Columns.Contains(DesignConst.OPTION_ARCH_BORROW_MODEL) &&
                        m_ArchBorrowModule[DesignConst.OPTION_ARCH_BORROW_MODEL].ToString() == DesignConst.OPTION_ARCH_BORROW_MODEL_2;
                }
                return false;
            }
        }

        /// <summary>
        /// 刷新菜单项
        /// </summary>
        private void mtgNav_Click(object sender, EventArgs e)
        {
            // The toolbar refresh button reloads the whole tree using the data ID saved earlier by
            // SaveOption.
            LoadData();
        }

        /// <summary>
        /// 保存Option为对象
        /// </summary>
        private void SaveOption(DataRow moduleInfo)
        {
            m_DataRow = moduleInfo;
            m_DataID = moduleInfo[DesignConst.DATA_TAG].ToString();
            // The whole options text is lower-cased before parsing, so every key and value in both
            // dictionaries ends up lower-case.
            string s = moduleInfo[DesignConst.DATA_OPTIONS].ToString().ToLower();
            if (string.IsNullOrEmpty(s))
            {
                m_DataOption = new Dictionary<string, object>();
                m_UIOption = new Dictionary<string, object>();
            }
            else
            {
                // Keeps only the text between the first '{' and the last '}', dropping one outer
                // pair of braces. For example, {{"ui":"..."}} becomes {"ui":"..."}. If either
                // brace is missing, the Substring arguments go out of range and it throws.
                int start = s.IndexOf('{') + 1;
                int end = s.LastIndexOf('}');
                s = s.Substring(start, end - start);
                m_DataOption = JsonUtil.DeserializeObject<Dictionary<string, object>>(s);
                // The UI options are stored as a nested JSON string under OPTION_UI and parsed a
                // second time. A missing OPTION_UI key throws KeyNotFoundException.
                string uiOption = m_DataOption[DesignConst.OPTION_UI].ToString();
                m_UIOption = JsonUtil.DeserializeObject<Dictionary<string, object>>(uiOption);
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="moduleinfo">模块信息</param>
        public void LoadData(DataRow moduleinfo)
        {
            // 判断是否建筑专业模型借用
            m_ArchBorrowModule = DataUtility.GetArchBorrowModule(moduleinfo[DesignConst.DATA_TAG].ToString());
            // The borrow button is only hidden here and never shown again by this class, so its
            // visibility comes from the designer default.
            if (!IsArchBorrow)
            {
                btnArchBorrow.Visible = false;
            }

            // 添加图标至树型视图下
            foreach (string imageKey in BIMDesignPanel.Instance.TreeImages.Images.Keys)
            {
                BIMHelper.AddImage(ilsImages, imageKey, BIMDesignPanel.Instance.TreeImages.Images[imageKey]);
            }

            // Must come before LoadData(), because SaveOption sets m_DataID and the field options
            // that LoadData reads.
            SaveOption(moduleinfo);
            LoadData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // Without a data ID (SaveOption never ran, or the row had an empty tag), nothing is
            // loaded and the current tree is kept.
            if (string.IsNullOrEmpty(m_DataID))
            {
                return;
            }

            using (new Progress(Progress.s_DataLoading, true))
            {
                try
                {
                    m_DataModel = DataService.GetDataModel(m_DataID);
                    // Sorts first by the sort column and then by the parent ID, so Select calls
                    // return sibling rows in sort order.
                    string orderBy = string.Format(DesignConst.DATASET_SORT + " ASC, {0} ASC", PIDField);
                    m_DataSet = DataService.OpenDataView(m_SetPrjValues, m_DataID, orderBy);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(ex.Message);
                    // A load failure closes the hosting form only when it is a BaseForm. Otherwise
                    // the panel stays open with its previous tree.
                    if (this.FindForm() is BaseForm)
                    {
                        this.FindForm().Close();
                    }
                    return;
                }
                if (m_DataSet != null)
                {
                    // These helper columns are added to the freshly opened table. DATA_SOURCE
                    // later caches each row's DataModel, and DATASET_ISFOLDER records whether its
                    // children are files.
                    m_DataSet.Tables[0].Columns.Add(DesignConst.DATASET_ICON, typeof(string));
                    m_DataSet.Tables[0].Columns.Add(DesignConst.DATASET_LOADED, typeof(bool));
                    m_DataSet.Tables[0].Columns.Add(DesignConst.DATA_SOURCE, typeof(object));
                    m_DataSet.Tables[0].Columns.Add(DesignConst.DATASET_ISFOLDER, typeof(bool));
                    CreateTreeNodes(null);
                }
            }
        }

        /// <summary>
        /// 创建树列表
        /// </summary>
        /// <param name="rootFilter">根节点过滤条件，以节点为根进行展开，一般用于树节点搜索</param>
        public void CreateTreeNodes(string rootFilter)
        {
            // BeginUpdate/EndUpdate keep the TreeView from repainting while the whole recursive
            // build runs.
            trvSolution.BeginUpdate();
            CreateChildNodes(null, rootFilter);
            trvSolution.EndUpdate();
        }

        /// <summary>
        /// 创建树列表
        /// </summary>
        /// <param name="treeNode">树节点</param>
        /// <param name="rootFilter">根节点过滤条件</param>
        private void CreateChildNodes(TreeNode treeNode, string rootFilter)
        {
            #region 判断字段
            // Validates that the configured ID and parent-ID columns exist before building filters
            // from them, and throws a message naming the missing option keys.
            string filter = null;
            DataColumn idColumn = m_DataSet.Tables[0].Columns[IDField];
            DataColumn pidColumn = m_DataSet.Tables[0].Columns[PIDField];
            if (idColumn == null || pidColumn == null)
            {
                List<string> errors = new List<string>();
                if (idColumn == null)
                {
                    errors.Add(DesignConst.OPTION_FIELD_ID);
                }
                if (pidColumn == null)
                {
                    errors.Add(DesignConst.OPTION_FIELD_PARENTID);
                }
                if (errors.Count > 0)
                {
                    throw new Exception(m_DataRow[DesignConst.DATA_NAME]?.ToString() +
                        DesignRes.SERVER_DATASET_EXCEPTION + DataUtility.Join(errors) + DesignConst.DATA_SYS_DATAVIEW);
                }
            }
            #endregion 判断字段

            // A null treeNode means the top level, so children go into the TreeView's root
            // collection.
            TreeNodeCollection treeNodes = treeNode == null ? trvSolution.Nodes : treeNode.Nodes;
            if (pidColumn.DataType == typeof(string))
            {
                // Top-level rows are found by parent value: 'root' or empty for string keys, or
                // the all-zero GUID text for other key types. Child rows match the parent node's
                // Name, which holds its ID. For example, a node named A1 selects rows where the
                // parent field = 'A1'.
                filter = treeNode == null ? string.Format("{0} = 'root' OR {0} = ''", PIDField) : string.Format("{0} = '{1}'", PIDField, treeNode.Name);
            }
            else
            {
                filter = treeNode == null ? string.Format("{0} = '00000000-0000-0000-0000-000000000000'", PIDField) : string.Format("{0} = '{1}'", PIDField, treeNode.Name);
            }
            // 以节点为根进行展开，用于树节点搜索
            if (treeNode == null && !string.IsNullOrEmpty(rootFilter))
            {
                // A search-supplied filter replaces the top-level filter only, so the tree is
                // rooted at the matching rows. Their descendants are still found by parent ID.
                filter = rootFilter;
            }
            // 清空树节点集合
            treeNodes.Clear();
            DataRow[] drs = m_DataSet.Tables[0].Select(filter);
            foreach (var dr in drs)
            {
                CreateTreeNode(dr, treeNodes);
            }
            // 加载单个根节点
            if (treeNode == null && !string.IsNullOrEmpty(rootFilter))
            {
                // When a search produces exactly one root, it is expanded so the result is visible
                // at once.
                if (trvSolution.Nodes.Count == 1)
                {
                    trvSolution.Nodes[0].Expand();
                }
            }
        }

        /// <summary>
        /// 创建树节点
        /// </summary>
        /// <param name="dr">数据行</param>
        /// <param name="parentTreeNodes">父树列表</param>
        private void CreateTreeNode(DataRow dr, TreeNodeCollection parentTreeNodes)
        {
            // Rows default to the CAD icon. A non-empty DATA_TYPE value marks the row as a folder,
            // whose type is later used as the data ID of its content.
            string imageKey = CAD_IMAGE_KEY;
            if (dr.Table.Columns.Contains(DesignConst.DATA_TYPE))
            {
                string dataType = dr[DesignConst.DATA_TYPE].ToString();
                if (!string.IsNullOrEmpty(dataType))
                {
                    imageKey = FOLDER_IMAGE_KEY;
                    if (IsArchBorrow2)
                    {
                        DataDetailModel detailModel = m_DataModel.getDetailModel(dataType);
                        // In borrow mode 2, folder rows whose detail model is not an arch folder
                        // are skipped entirely, and their whole subtree is never built because the
                        // method returns before recursing.
                        if (detailModel == null || detailModel.Properties != DesignConst.DETAIL_PROPERTIES_ARCH_FOLDER)
                        {
                            return;
                        }
                    }
                }
            }
            TreeNode node = new TreeNode();
            // Name carries the row ID; CreateChildNodes and LoadDataNodes both use it as the
            // parent key for children.
            node.Name = dr[IDField].ToString();
            node.Text = dr[NameField].ToString();
            node.ImageKey = imageKey;
            node.SelectedImageKey = imageKey;
            node.Tag = dr;
            node.ContextMenuStrip = cmsFolder;
            if (IsArchBorrow)
            {
                node.ContextMenuStrip = cmsArchBorrow;
            }
            parentTreeNodes.Add(node);

            // 创建子节点集合
            CreateChildNodes(node, null);

            // 添加虚拟节点###，实现延迟加载子节点
            if (node.Nodes.Count == 0)
            {
                TreeNode virtualNode = new TreeNode(LOADING_TEXT);
                node.Nodes.Add(virtualNode);
            }
        }

        /// <summary>
        /// 判断树节点是否已加载，即子节点不只是虚拟节点
        /// </summary>
        /// <param name="treeNode">树节点</param>
        private bool IsNodeLoaded(TreeNode treeNode)
        {
            // A node with no children at all counts as loaded; only a single placeholder child
            // means not loaded.
            return !(treeNode.Nodes.Count == 1 && treeNode.Nodes[0].Text == LOADING_TEXT);
        }

        /// <summary>
        /// 判断树节点是否打开外部文件
        /// </summary>
        private bool TryOpenFile(TreeNode treeNode)
        {
            bool isOpenFile = false;
            // True only for nodes that are neither FILE data nodes nor folder/CAD nodes and whose
            // text has an extension. For example, "plan.dwg" with key ".dwg" qualifies, while a
            // FILE-key data node does not.
            if (treeNode.ImageKey != FILE_IMAGE_KEY && !IsFolderNode(treeNode))
            {
                string ext = Path.GetExtension(treeNode.Text);
                if (!string.IsNullOrEmpty(ext))
                {
                    isOpenFile = true;
                }
            }
            return isOpenFile;
        }

        /// <summary>
        /// 扫描子节点
        /// </summary>
        private void CollectFileNodes(TreeNode treeNode, List<TreeNode> fileTreeNodes)
        {
            // A file node is collected as is. Any other node is expanded if still unloaded (which
            // can query the server), and its children are then walked recursively.
            if (TryOpenFile(treeNode))
            {
                fileTreeNodes.Add(treeNode);
            }
            else
            {
                if (!IsNodeLoaded(treeNode))
                {
                    ExpandTreeNodes(treeNode);
                }

                foreach (TreeNode child in treeNode.Nodes)
                {
                    if (TryOpenFile(treeNode))
                    {
                        fileTreeNodes.Add(child);
                    }
                    else
                    {
                        CollectFileNodes(child, fileTreeNodes);
                    }
                }
            }
        }

        /// <summary>
        /// 移除虚拟节点
        /// </summary>
        private void RemoveLoadingNode(TreeNode treeNode)
        {
            // Removes only the first child whose text is the placeholder text.
            TreeNode loadingNode = null;
            foreach (TreeNode node in treeNode.Nodes)
            {
                if (node.Text == LOADING_TEXT)
                {
                    loadingNode = node;
                    break;
                }
            }
            if (loadingNode != null)
            {
                loadingNode.Remove();
            }
        }

        /// <summary>
        /// 获取保存路径
        /// </summary>
        private string GetNodeText(DataRow dr, DataModel dataModel, bool readDBPath)
        {
            string savePath = null;
            if (readDBPath)
            {
                // File rows prefer the stored file path, or DATA_NAME when that column is absent.
                // An empty result, or readDBPath false, falls back to the model's first visible
                // column.
                savePath = dr.Table.Columns.Contains(DesignConst.DATASET_FILEPATH) ? dr[DesignConst.DATASET_FILEPATH].ToString() : dr[DesignConst.DATA_NAME].ToString();
            }
            if (string.IsNullOrEmpty(savePath))
            {
                // 显示为第一个可见列
                DataColumnModel pDataColumnModel = dataModel.getVisibleColumnModel(0);
                savePath = dr[pDataColumnModel.ColumnName].ToString();
            }
            return savePath;
        }

        /// <summary>
        /// 是否建筑专业树型视图
        /// </summary>
        public bool IsArchTree
        {
            // Compares table names ignoring case. It reads m_DataModel, so it is only valid after
            // LoadData has loaded the model.
            get { return string.Equals(m_DataModel.getTableName(), Prj_Sys_ArchTreeConst.TBL_PRJ_SYS_ARCHTREE, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void mtgSearch_Click(object sender, EventArgs e)
        {
            // Searching an empty tree does nothing.
            if (trvSolution.Nodes.Count == 0)
            {
                return;
            }

            // 判断是否为高级查询
            bool isAdvSearch = false;
            string advSearchDataID = m_UIOption.ContainsKey(DesignConst.OPTION_ADVSEARCHDATAID) ? m_UIOption[DesignConst.OPTION_ADVSEARCHDATAID].ToString() : null;
            if (!string.IsNullOrEmpty(advSearchDataID))
            {
                #region 高级查询
                // The advanced-search model is fetched once and cached. If fetching fails it stays
                // null, so the next click tries again, and the quick search is used this time.
                if (m_AdvDataModel == null)
                {
                    try
                    {
                        m_AdvDataModel = DataService.GetDataModel(advSearchDataID);
                    }
                    catch(Exception ex)
                    {
                        // 忽略数据异常
                    }
                }
                if (m_AdvDataModel != null)
                {
                    List<DataColumnModel> searchColumnModels = m_AdvDataModel.getSearchColumnModels();
                    // Advanced search is used only when the model defines at least one search
                    // column; otherwise control falls through to quick search.
                    if (searchColumnModels.Count > 0)
                    {
                        isAdvSearch = true;
                        // The advanced result window is created once and reused; later clicks
                        // restore and activate it.
                        if (m_FrmAdvResult == null)
                        {
                            m_FrmAdvResult = new FrmAdvResult(m_DataRow, m_AdvDataModel, m_SetPrjValues);
                            m_FrmAdvResult.Text = m_DataRow[DesignConst.DATA_NAME].ToString() + " - " + btnSearch.Text;
                        }
                        m_FrmAdvResult.WindowState = FormWindowState.Normal;
                        m_FrmAdvResult.Show();
                        m_FrmAdvResult.Activate();
                    }
                }
                #endregion
            }

            if (!isAdvSearch)
            {
                #region 快速查询
                // Arch-borrow and arch-tree modules use FrmSearch2, which takes this panel itself.
                // Other modules use FrmSearch, which is given a callback to rebuild the tree from
                // a root filter.
                if (IsArchBorrow || IsArchTree)
                {
                    if (m_FrmSearch2 != null)
                    {
                        // The quick-search forms are disposed and recreated on every click, so
                        // each search starts from a fresh form.
                        m_FrmSearch2.Dispose();
                    }
                    m_FrmSearch2 = new FrmSearch2(this);
                    m_FrmSearch2.Show(this);
                    m_FrmSearch2.Activate();
                }
                else
                {
                    if (m_FrmSearch != null)
                    {
                        m_FrmSearch.Dispose();
                    }
                    m_FrmSearch = new FrmSearch(new FrmSearch.CreateTreeNodeHandler(CreateTreeNodes), trvSolution);
                    m_FrmSearch.Show(this);
                    m_FrmSearch.Activate();
                }
                #endregion
            }
        }

        /// <summary>
        /// 检索完成回调事件
        /// </summary>
        private void CreateTreeNodes(TreeNode treeNode, EventArgs e, bool sortChildren, bool desc, bool includePath)
        {
            // Search completion handler. Only the node is used: it is expanded so its data
            // children are loaded; the sorting and path flags are ignored.
            ExpandTreeNodes(treeNode);
        }

        /// <summary>
        /// 展开树列表节点
        /// </summary>
        /// <remarks>由于TreeView控件的关系，只能在节点BeforeExpand事件中处理</remarks>
        /// <param name="treeNode">树节点</param>
        private void ExpandTreeNodes(TreeNode treeNode)
        {
            // Reloads this node's folder children from the server when only the placeholder is
            // present (RefreshTreeNode op 3).
            if (!IsNodeLoaded(treeNode))
            {
                RefreshTreeNode(treeNode, 3, false);
            }

            //将传入的TreeNode节点所有的字节点添加到TreeView控件中，这里设计子功能
            if (IsFolderNode(treeNode))
            {
                try
                {
                    trvSolution.BeginUpdate();
                    DataRow dr = treeNode.Tag as DataRow;
                    // DATA_SOURCE caches the node's data model, so data children are fetched only
                    // on the first expansion. Later expansions skip this block until a refresh
                    // reloads them.
                    DataModel dataModel = dr[DesignConst.DATA_SOURCE] as DataModel;
                    if (dataModel == null)
                    {
                        string dataID = dr[DataIDField].ToString();
                        // A folder without a data ID has no content model; the placeholder is
                        // removed so it expands as empty.
                        if (string.IsNullOrEmpty(dataID))
                        {
                            RemoveLoadingNode(treeNode);
                            return;
                        }

                        // 获取节点的数据模型详细信息
                        DataDetailModel dataDetailModel = m_DataModel.getDetailModel(dataID);
                        string properties = dataDetailModel?.Properties;
                        // DATASET_ISFOLDER is set together with DATA_SOURCE. LoadDataNodes reads
                        // it to decide whether the children are files or plain data records.
                        bool isFolder = dataDetailModel != null && dataDetailModel.Properties == DesignConst.DETAIL_PROPERTIES_FORLDER;
                        dr[DesignConst.DATASET_ISFOLDER] = isFolder;
                        dr[DesignConst.DATA_SOURCE] = dataModel = DataService.GetDataModel(dataID);
                        LoadDataNodes(treeNode, dataModel);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(DesignRes.EXPAND_DATASET_EXCEPTION+ ex.Message);
                }
                finally
                {
                    trvSolution.EndUpdate();
                }
            }
        }

        /// <summary>
        /// 删除数据节点
        /// </summary>
        private void RemoveDataNodes(TreeNode treeNode)
        {
            // Collects first and removes afterwards, because removing nodes while enumerating the
            // collection would break the enumeration.
            List<TreeNode> deleteNodes = new List<TreeNode>();
            foreach (TreeNode child in treeNode.Nodes)
            {
                if (!IsFolderNode(child))
                {
                    deleteNodes.Add(child);
                }
            }
            foreach (TreeNode node in deleteNodes)
            {
                node.Remove();
            }
        }

        /// <summary>
        /// 刷新树节点
        /// </summary>
        /// <param name="treeNode">树节点</param>
        /// <param name="op">操作类型：1刷新节点，2刷新节点的父节点，3刷新虚拟节点</param>
        /// <param name="expand">是否展开父节点</param>
        private void RefreshTreeNode(TreeNode treeNode, int op, bool expand)
        {
            try
            {
                DataRow dr = treeNode.Tag as DataRow;
                trvSolution.BeginUpdate();
                // Op 1 refreshes only data children: it removes non-folder nodes and keeps the
                // folder subtree. Ops 2 and 3 rebuild folder children from the server.
                if (op == 1)
                {
                    RemoveDataNodes(treeNode);
                }
                else
                {
                    // Clears all children, including the placeholder. If the server returns no
                    // rows, the node ends up with no children and is then treated as loaded.
                    treeNode.Nodes.Clear();
                    // 刷新树节点
                    GlobalParams globalParams = new GlobalParams();
                    globalParams.Add(PIDField, dr[IDField]);
                    // Queries only this node's children by passing its ID as the parent-ID
                    // parameter, with the same sort as the full load.
                    DataSet subDataSet = DataService.OpenDataView(m_SetPrjValues, m_DataID, string.Format(DesignConst.DATASET_SORT + " ASC, {0} ASC", PIDField), globalParams.Table);
                    if (subDataSet != null && subDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Adds the same helper columns as LoadData, so the imported rows match the
                        // cached table's shape.
                        subDataSet.Tables[0].Columns.Add(DesignConst.DATASET_ICON, typeof(string));
                        subDataSet.Tables[0].Columns.Add(DesignConst.DATASET_LOADED, typeof(bool));
                        subDataSet.Tables[0].Columns.Add(DesignConst.DATA_SOURCE, typeof(object));
                        subDataSet.Tables[0].Columns.Add(DesignConst.DATASET_ISFOLDER, typeof(bool));
                        // 删除子节点
                        DataRow[] deleteRows = m_DataSet.Tables[0].Select(string.Format("{0} = '{1}'", PIDField, dr[IDField]));
                        foreach (var deleteRow in deleteRows)
                        {
                            deleteRow.Delete();
                        }
                        m_DataSet.AcceptChanges();
                        // 更新子节点
                        foreach (DataRow cdr in subDataSet.Tables[0].Rows)
                        {
                            m_DataSet.Tables[0].ImportRow(cdr);
                        }
                        CreateChildNodes(treeNode, null);
                    }
                }
                // 不需要刷新虚拟节点的属性
                if (op != 3)
                {
                    DataModel dataModel = dr[DesignConst.DATA_SOURCE] as DataModel;
                    LoadDataNodes(treeNode, dataModel);
                }
                if (expand)
                {
                    treeNode.Expand();
                }
            }
            finally
            {
                trvSolution.EndUpdate();
            }
        }

        /// <summary>
        /// 刷新树子节点
        /// </summary>
        private void LoadDataNodes(TreeNode treeNode, DataModel dataModel)
        {
            // Returns early for nodes whose model was never cached, so it never reads
            // DATASET_ISFOLDER on such rows.
            if (dataModel == null)
            {
                return;
            }

            // The parent node's Name (its row ID) is passed as the foreign key, together with any
            // master-columns value from the row.
            object parentPK = treeNode.Name;
            DataRow dr = treeNode.Tag as DataRow;
            string dataID = dataModel.DataID;
            bool isFileDR = Convert.ToBoolean(dr[DesignConst.DATASET_ISFOLDER]);
            string masterColumns = dr.Table.Columns.Contains(DesignConst.COLUMN_MASTERCOLUMNS) ? dr[DesignConst.COLUMN_MASTERCOLUMNS].ToString() : null;
            ParameterBuilder parameterBuilder = new ParameterBuilder();
            parameterBuilder.AddParameter(DesignConst.COLUMN_MASTERCOLUMNS, masterColumns);
            parameterBuilder.AddParameter(DesignConst.DATA_FK, parentPK);

            // 创建子节点集合
            DataSet dataSet = DataService.OpenDataView1(false, dataID, m_DataID, parentPK, parameterBuilder.GlobalParams);
            if (dataSet != null)
            {
                bool addIconColumn = false;
                bool addPathColumn = false;
                // For file folders, path columns are added when the server result lacks them, so
                // each file row can carry its display text and tree-relative path.
                if (isFileDR)
                {
                    if (!dataSet.Tables[0].Columns.Contains(DesignConst.DATASET_PATH))
                    {
                        addIconColumn = true;
                        dataSet.Tables[0].Columns.Add(DesignConst.DATASET_PATH);
                    }
                    if (!dataSet.Tables[0].Columns.Contains(DesignConst.DATASET_FILEPATH))
                    {
                        addPathColumn = true;
                        dataSet.Tables[0].Columns.Add(DesignConst.DATASET_FILEPATH);
                    }
                }
                foreach (DataRow detailDR in dataSet.Tables[0].Rows)
                {
                    string imageKey = FILE_IMAGE_KEY;
                    string text = GetNodeText(detailDR, dataModel, isFileDR);
                    if (isFileDR)
                    {
                        // The file's lower-cased extension becomes its image key, and an icon is
                        // registered for it if absent. For example, "A.DWG" gets key ".dwg". Data
                        // rows keep the FILE key instead.
                        imageKey = Path.GetExtension(text).ToLower();
                        BIMHelper.AppendIconWhenNoExist(trvSolution.ImageList, imageKey);
                        if (addIconColumn)
                        {
                            detailDR[DesignConst.DATASET_PATH] = text;
                        }
                        if (addPathColumn && !string.IsNullOrEmpty(text))
                        {
                            // The stored path joins the parent's TreeView path with the file text.
                            // For example, a parent path Project\Drawings and text a.dwg give
                            // Project\Drawings\a.dwg.
                            detailDR[DesignConst.DATASET_FILEPATH] = Path.Combine(treeNode.FullPath, text);
                        }
                    }

                    TreeNode newNode = new TreeNode();
                    newNode.Text = text;
                    newNode.Tag = detailDR;
                    newNode.ImageKey = imageKey;
                    newNode.SelectedImageKey = imageKey;
                    // Borrow mode gives every child the borrow menu. Otherwise file folders get
                    // cmsFile and data folders get cmsData.
                    if (IsArchBorrow)
                    {
                        newNode.ContextMenuStrip = cmsArchBorrow;
                    }
                    else
                    {
                        newNode.ContextMenuStrip = isFileDR ? cmsFile : cmsData;
                    }
                    treeNode.Nodes.Add(newNode);
                }
            }

            // 删除虚拟节点
            RemoveLoadingNode(treeNode);
        }

        /// <summary>
        /// 文件菜单打开事件
        /// </summary>
        private void cmsFile_Opening(object sender, CancelEventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            // Insert is offered only for DWG names, and the external-reference item is always
            // hidden. The shared data-menu logic then sets the modify and delete items, which also
            // belong to cmsFile.
            mtgInsert.Visible = BIMSession.IsDwg(treeNode.Text);
            mtgInsertRef.Visible = false;
            cmsData_Opening(sender, e);
        }

        /// <summary>
        /// 节点展开前事件
        /// </summary>
        private void trvSolution_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // All lazy loading happens here, before the TreeView shows the node's children.
            ExpandTreeNodes(e.Node);
        }

        /// <summary>
        /// 节点单击事件
        /// </summary>
        private void trvSolution_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the node on any mouse button, including right-click, so context-menu
            // handlers can rely on SelectedNode.
            e.Node.TreeView.SelectedNode = e.Node;
        }

        /// <summary>
        /// 节点双击事件
        /// </summary>
        private void trvSolution_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-click does nothing in borrow mode. Otherwise a FILE node opens its record,
            // and a file-like node is downloaded and opened.
            if (!IsArchBorrow)
            {
                if (e.Node.ImageKey == FILE_IMAGE_KEY)
                {
                    ReadData(e.Node);
                }
                else if (TryOpenFile(e.Node))
                {
                    OpenFile(e.Node, true);
                }
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        private void mtgOpen_Click(object sender, EventArgs e)
        {
            OpenFile(trvSolution.SelectedNode, true);
        }

        /// <summary>
        /// 插入块
        /// </summary>
        private void mtgInsert_Click(object sender, EventArgs e)
        {
            // Both insert menu items share this handler; the sender tells which one was clicked.
            bool isRef = sender == mtgInsertRef;
            InsertBlock(trvSolution.SelectedNode, isRef);
        }

        /// <summary>
        /// 查看数据
        /// </summary>
        private void mtgRead_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            ReadData(treeNode);
        }

        /// <summary>
        /// 获取节点的数据模型
        /// </summary>
        private DataModel GetDataModel(TreeNode treeNode)
        {
            DataRow dr = null;
            // Folder nodes hold their own cached model. Data and file nodes use their parent
            // folder's model, which is cached in the parent row's DATA_SOURCE. The result is null
            // if the folder was never expanded.
            if (IsFolderNode(treeNode))
            {
                dr = treeNode.Tag as DataRow;
            }
            else
            {
                dr = treeNode.Parent.Tag as DataRow;
            }
            DataModel dataModel = dr[DesignConst.DATA_SOURCE] as DataModel;
            return dataModel;
        }

        /// <summary>
        /// 查看树形节点
        /// </summary>
        private void ReadData(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return;
            }

            DataModel pDataModel = GetDataModel(treeNode);
            if (pDataModel == null)
            {
                return;
            }
            DataRow dr = treeNode.Tag as DataRow;
            // The model's first visible column decides the action. A link column opens its URL in
            // a new process or in the embedded browser; otherwise the record form is opened by
            // primary key.
            DataColumnModel pDataColumnModel = pDataModel.getVisibleColumnModel(0);
            if (pDataColumnModel.IsLinkUrlColumn())
            {
                string linkUrl = dr[pDataColumnModel.LinkUrlMember].ToString();
                if (!string.IsNullOrEmpty(linkUrl))
                {
                    if (pDataColumnModel.IsLinkUrlNewPage())
                    {
                        Process.Start(linkUrl);
                    }
                    else
                    {
                        string title = pDataColumnModel.DisplayName + "-" + dr[pDataColumnModel.ColumnName].ToString();
                        BIMHelper.ShowWebBrowser(title, linkUrl);
                    }
                }
            }
            else
            {
                string primaryKey = dr[pDataModel.getPrimaryKey()].ToString();
                DataService.OpenDataForm(treeNode.Text, pDataModel.DataID, primaryKey, true);
            }
        }

        /// <summary>
        /// 获取文件的本地路径
        /// </summary>
        private string GetFilePath(TreeNode treeNode, string rootPath)
        {
            // The local copy lives under root\module name\FTP path, with root defaulting to the
            // temp directory. For example, root T, module Arch and FTP path A\b.dwg give
            // T\Arch\A\b.dwg.
            string root = BIMHelper.TempDirectory;
            if (!string.IsNullOrEmpty(rootPath))
            {
                root = rootPath;
            }
            string moduleName = m_DataRow[DesignConst.DATA_NAME].ToString();
            string ftpPath = BIMDesignPanel.Instance.GetFtpPath(treeNode);
            string filePath = Path.Combine(Path.Combine(root, moduleName), ftpPath);
            return filePath;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="treeNode">文件节点</param>
        /// <param name="confirm">文件已存在时是否询问重新下载</param>
        /// <param name="silent">是否不提示无文件</param>
        /// <param name="rootPath">保存目录</param>
        private bool DownloadFile(TreeNode treeNode, bool confirm, bool silent, string rootPath)
        {
            bool succ = true;
            string message = null;
            DataRow dr = treeNode.Tag as DataRow;
            string fileID = UCAdvItem.GetFileID(dr);
            // Without a file ID nothing can be fetched. The message is shown unless silent, and
            // false is returned.
            if (string.IsNullOrEmpty(fileID))
            {
                if (!silent)
                {
                    BIMHelper.ShowMessage(DesignRes.READ_FILE_DENY);
                }
                return false;
            }

            BIMFile bimFile = new BIMFile(DesignConst.PREFIX_FILE);
            string filePath = GetFilePath(treeNode, rootPath);
            if (File.Exists(filePath))
            {
                // An existing copy is re-downloaded without asking when the row's DATASET_UPDATED
                // value is "1".
                if (dr.Table.Columns.Contains(DesignConst.DATASET_UPDATED) && dr[DesignConst.DATASET_UPDATED].ToString() == "1")
                {
                    using (Progress progress = new Progress(bimFile.DownloadStep, "正在下载" + Path.GetFileName(treeNode.Text) + "...", false))
                    {
                        succ = bimFile.Download(progress, fileID, filePath, ref message);
                    }
                }
                else
                {
                    // Otherwise, with confirm on, the user chooses to re-download, and declining
                    // returns true and keeps the old copy. With confirm off, the existing copy is
                    // kept and true is returned.
                    if (confirm)
                    {
                        DialogResult result = MessageBox.Show("文件已存在，是否重新下载？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.No)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                    using (Progress progress = new Progress(bimFile.DownloadStep, "正在下载" + Path.GetFileName(treeNode.Text) + "...", false))
                    {
                        succ = bimFile.Download(progress, fileID, filePath, ref message);
                    }
                }
            }
            else
            {
                using (Progress progress = new Progress("正在下载" + Path.GetFileName(treeNode.Text) + "...", false))
                {
                    succ = bimFile.Download(progress, fileID, filePath, ref message);
                }
            }
            // Every failed download shows the message that came back, even when silent is true.
            if (!succ)
            {
                BIMHelper.ShowMessage(message);
            }
            return succ;
        }

        /// <summary>
        /// 插入块至当前图纸
        /// </summary>
        private void InsertBlock(TreeNode treeNode, bool isRef)
        {
            // Only DWG files are inserted: the file is downloaded first (with a prompt if it is
            // missing), then inserted into the drawing currently open in the session.
            if (BIMSession.IsDwg(treeNode.Text))
            {
                bool succ = DownloadFile(treeNode, false, false, null);
                if (succ)
                {
                    DataRow dr = treeNode.Tag as DataRow;
                    string blockName = UCAdvItem.GetBlockName(dr);
                    string currentPath = m_Session.GetCurrentDwgPath();
                    if (string.IsNullOrEmpty(currentPath))
                    {
                        BIMHelper.ShowMessage("请先打开图纸！");
                        return;
                    }
                    string filePath = GetFilePath(treeNode, null);
                    // The comparison is ordinal and case-sensitive, so it refuses insertion only
                    // when the current drawing path matches the cached file path exactly.
                    if (string.Equals(currentPath, filePath))
                    {
                        BIMHelper.ShowMessage("不能插入当前图纸！");
                    }
                    else
                    {
                        m_Session.InsertBlock(currentPath, filePath);
                    }
                }
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        private void OpenFile(TreeNode treeNode, bool confirm)
        {
            string filePath = GetFilePath(treeNode, null);
            // An already open drawing is just activated, with no download.
            if (CadUtility.IsDocumentOpen(filePath))
            {
                CadUtility.OpenDocument(filePath);
            }
            else
            {
                // The download result is not checked. Opening depends only on whether a local file
                // exists, so an older copy still opens when a download fails.
                DownloadFile(treeNode, confirm, false, null);
                if (File.Exists(filePath))
                {
                    BIMOperator bimOperator = new BIMOperator(filePath);
                    bimOperator.Open();
                }
            }
        }

        /// <summary>
        /// DragItem事件
        /// </summary>
        private void trvSolution_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // 文件类型才允许拖放
            TreeNode treeNode = e.Item as TreeNode;
            if (TryOpenFile(treeNode))
            {
                string path1 = GetFilePath(treeNode, null);
                // DoDragDrop blocks until the drag ends, so the block insertion runs after the
                // drop finishes.
                trvSolution.DoDragDrop(treeNode, DragDropEffects.Copy);

                // 插入块
                InsertBlock(treeNode, false);
            }
        }

        /// <summary>
        /// Drag事件
        /// </summary>
        private void trvSolution_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Drop事件
        /// </summary>
        private void trvSolution_DragDrop(object sender, DragEventArgs e)
        {
            CadUtility.Cancel(true);
        }

        /// <summary>
        /// 添加到建筑BIM模型借用
        /// </summary>
        private void mtgArchBorrow_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                BIMHelper.ShowMessage("请先选择节点！");
                return;
            }

            List<TreeNode> fileTreeNodes = new List<TreeNode>();
            // Collecting can expand unloaded folders and query the server. Only rows not already
            // in the list are added.
            CollectFileNodes(treeNode, fileTreeNodes);
            foreach (TreeNode node in fileTreeNodes)
            {
                DataRow dr = node.Tag as DataRow;
                // 忽略已经存在的节点
                if (!m_ArchFileList.Contains(dr))
                {
                    m_ArchFileList.Add(dr);
                }
            }

            // 显示借用文件数量
            btnArchBorrow.Text = string.Format("(+{0})", m_ArchFileList.Count);
        }

        /// <summary>
        /// 移除借用文件
        /// </summary>
        public void RemoveArchBorrowItem(DataRow fileRow)
        {
            // Public so code holding this panel can drop a single row. The count label is
            // refreshed whether or not the row was present.
            if (m_ArchFileList.Contains(fileRow))
            {
                m_ArchFileList.Remove(fileRow);
            }
            btnArchBorrow.Text = string.Format("(+{0})", m_ArchFileList.Count);
        }

        /// <summary>
        /// 移除所有借用文件
        /// </summary>
        public void RemoveArchBorrowItems()
        {
            m_ArchFileList.Clear();
            btnArchBorrow.Text = string.Format("(+{0})", m_ArchFileList.Count);
        }

        /// <summary>
        /// 模型借用
        /// </summary>
        private void btnArchBorrow_Click(object sender, EventArgs e)
        {
            // Mode 2 and the default mode use different dialogs, but both get this panel and the
            // live file list. The count label is refreshed only when the dialog returns OK.
            if (IsArchBorrow2)
            {
                using (FrmArchBorrow2 frm = new FrmArchBorrow2())
                {
                    frm.ArchViewPanel = this;
                    frm.LoadData(m_ArchBorrowModule, m_ArchFileList);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        btnArchBorrow.Text = string.Format("(+{0})", m_ArchFileList.Count);
                    }
                }
            }
            else
            {
                using (FrmArchBorrow frm = new FrmArchBorrow())
                {
                    frm.ArchViewPanel = this;
                    frm.LoadData(m_ArchBorrowModule, m_ArchFileList);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        btnArchBorrow.Text = string.Format("(+{0})", m_ArchFileList.Count);
                    }
                }
            }
        }

        /// <summary>
        /// 模型借用菜单打开事件
        /// </summary>
        private void cmsArchBorrow_Opening(object sender, CancelEventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                mtgReadFile.Visible = false;
            }
            else
            {
                DataRow dr = treeNode.Tag as DataRow;
                string url = dr.Table.Columns.Contains(DesignConst.DATA_URL) ? dr[DesignConst.DATA_URL].ToString() : null;
                // The read-file item is shown only for file-like nodes whose row has a non-empty
                // URL column.
                mtgReadFile.Visible = TryOpenFile(treeNode) && !string.IsNullOrEmpty(url);
            }
        }

        /// <summary>
        /// 是否文件夹或图纸节点
        /// </summary>
        private bool IsFolderNode(TreeNode treeNode)
        {
            // Only nodes built by CreateTreeNode carry these keys, so nodes from LoadDataNodes are
            // never folders.
            return treeNode.ImageKey == CAD_IMAGE_KEY || treeNode.ImageKey == FOLDER_IMAGE_KEY;
        }

        /// <summary>
        /// 查看链接文件
        /// </summary>
        private void mtgReadFile_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }
            DataRow dr = treeNode.Tag as DataRow;
            // This handler reads the URL column directly; the menu's Opening handler shows the
            // item only when the column exists and is non-empty.
            string url = dr[DesignConst.DATA_URL].ToString();
            if (string.IsNullOrEmpty(url))
            {
                BIMHelper.ShowMessage(DesignRes.READ_FILE_DENY);
                return;
            }

            string message = null;
            BIMFile bimFile = new BIMFile(DesignConst.PREFIX_LINK);
            // If the URL is an absolute path, Path.Combine returns it unchanged. The containment
            // check below refuses any result that does not resolve inside the temp directory.
            string filePath = Path.Combine(BIMHelper.TempDirectory, string.Format(@"{0}", url));
            if (!IsPathInDirectory(BIMHelper.TempDirectory, filePath))
            {
                BIMHelper.ShowMessage(DesignRes.READ_FILE_DENY);
                return;
            }
            using (Progress progress = new Progress(bimFile.DownloadStep, "正在下载文件"))
            {
                bimFile.Download(progress, url, filePath, ref message);
            }
            if (File.Exists(filePath))
            {
                // The downloaded file is opened with the shell's default application. When no file
                // appears, the download message is shown, or a generic error if it is empty.
                Process.Start(filePath);
            }
            else
            {
                if (string.IsNullOrEmpty(message))
                {
                    message = DesignRes.READ_FILE_ERROR;
                }
                BIMHelper.ShowMessage(message);
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool IsPathInDirectory(string baseDir, string path)
        {
            try
            {
                // An empty base directory means the current directory. A trailing separator is
                // forced so a sibling folder with the same prefix does not match: with base
                // C:\Temp, C:\Temp2\x fails while C:\Temp\x passes. The comparison ignores case.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 文件夹菜单打开事件
        /// </summary>
        private void cmsFolder_Opening(object sender, CancelEventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                // With no selected node the menu is not shown at all.
                e.Cancel = true;
                return;
            }

            DataRow dr = treeNode.Tag as DataRow;
            if (dr.Table.Columns.Contains(DataPermField))
            {
                // Expanding first caches the folder's model, so the upload item can be labelled
                // with its data name and permissions can be checked.
                ExpandTreeNodes(treeNode);
                DataModel dataModel = dr[DesignConst.DATA_SOURCE] as DataModel;
                if (dataModel == null)
                {
                    mtgUploadFile.Visible = false;
                    toolStripSeparator.Visible = false;
                }
                else
                {
                    string dataPerm = dr[DataPermField].ToString();
                    PermissionInfo permInfo = Permission.GetPermission(dataPerm);
                    bool addEnabled = permInfo.AddEnabled;
                    mtgUploadFile.Visible = addEnabled;
                    mtgUploadFile.Text = "新建" + dataModel.DataName;
                    // For data (non-file) folders, adding also needs a data form. Without one the
                    // upload item is hidden even when the permission allows adding.
                    if (!Convert.ToBoolean(dr[DesignConst.DATASET_ISFOLDER]))
                    {
                        if (string.IsNullOrEmpty(dataModel.DataForm))
                        {
                            addEnabled = false;
                            mtgUploadFile.Visible = false;
                        }
                    }
                    toolStripSeparator.Visible = addEnabled;
                }
            }
            if (dr.Table.Columns.Contains(NodePermField))
            {
                string nodePerm = dr[NodePermField].ToString();
                PermissionInfo nodePermInfo = Permission.GetPermission(nodePerm);
                miAdd.Visible = nodePermInfo.AddEnabled;
                miEdit2.Visible = nodePermInfo.ModifyEnabled;
                miDelete3.Visible = nodePermInfo.DeleteEnabled;
                // Delete is enabled only for childless nodes. The count includes any placeholder
                // child, so a never-expanded leaf counts as having one.
                miDelete3.Enabled = treeNode.Nodes.Count == 0;
                toolStripSeparator1.Visible = nodePermInfo.AddEnabled || nodePermInfo.ModifyEnabled || nodePermInfo.DeleteEnabled;
                // Fetch is shown only when the node has children, and the separator is then hidden
                // too.
                mtgFetch.Visible = treeNode.Nodes.Count > 0;
                if (treeNode.Nodes.Count == 0)
                {
                    toolStripSeparator1.Visible = false;
                }
            }
        }

        /// <summary>
        /// 数据菜单打开事件
        /// </summary>
        private void cmsData_Opening(object sender, CancelEventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                e.Cancel = true;
                return;
            }

            // Permissions come from the parent folder's row. The menu is cancelled when that row
            // has no permission column.
            DataRow parentRow = treeNode.Parent.Tag as DataRow;
            if (parentRow.Table.Columns.Contains(DataPermField))
            {
                string dataPerm = parentRow[DataPermField].ToString();
                PermissionInfo permInfo = Permission.GetPermission(dataPerm);
                miModify.Visible = permInfo.ModifyEnabled;
                miEdit.Visible = permInfo.ModifyEnabled;
                miDelete.Visible = permInfo.DeleteEnabled;
                miDelete2.Visible = permInfo.DeleteEnabled;
                DataModel dataModel = GetDataModel(treeNode);
                // Modify items are hidden when the model has no data form, even if permission
                // allows editing.
                if (string.IsNullOrEmpty(dataModel.DataForm))
                {
                    miModify.Visible = false;
                    miEdit.Visible = false;
                }
                if (!permInfo.ModifyEnabled && !permInfo.DeleteEnabled)
                {
                    toolStripSeparator3.Visible = false;
                    toolStripSeparator4.Visible = false;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 新建数据或上传文件
        /// </summary>
        private void mtgUploadFile_Click(object sender, EventArgs e)
        {
            TreeNode pTreeNode = trvSolution.SelectedNode;
            if (pTreeNode == null)
            {
                return;
            }

            DataRow pDataRow = pTreeNode.Tag as DataRow;
            DataModel pDataModel = GetDataModel(pTreeNode);
            DataDetailModel pDetailModel = m_DataModel.getDetailModel(pDataModel.DataID);
            // The master value is read from the parent row's column named by the detail model's
            // MasterColumns, and links new records or files to this folder.
            string masterValue = pDataRow[pDetailModel.MasterColumns].ToString();
            if (Convert.ToBoolean(pDataRow[DesignConst.DATASET_ISFOLDER]))
            {
                // When the model has a view-picture column, the picker is limited to DWG files,
                // and each uploaded DWG gets a preview image.
                bool hasViewPic = pDataModel.getColumnModel(DesignConst.DATA_VIEWPIC) != null;
                BIMFile bimFile = new BIMFile(mtgUploadFile.Text);
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Title = mtgUploadFile.Text;
                    ofd.Multiselect = true;
                    if (hasViewPic)
                    {
                        ofd.Filter = "DWG文件|*.dwg";
                    }
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        // Files are uploaded one by one. A failure is reported and the loop
                        // continues with the next file.
                        foreach (string fileName in ofd.FileNames)
                        {
                            string fileID = null;
                            string message = null;
                            bool succ = false;
                            using (Progress progress = new Progress(bimFile.UploadStep, "正在上传" + Path.GetFileName(fileName) + "...", false))
                            {
                                succ = bimFile.Upload1(progress, fileName, pDataModel.DataID, pDetailModel.DetailColumns, masterValue, ref fileID, ref message);
                            }
                            if (succ)
                            {
                                if (hasViewPic && BIMHelper.IsDWGFile(fileName))
                                {
                                    string viewPic = bimFile.UploadDWGViewPic(fileName);
                                    if (!string.IsNullOrEmpty(viewPic))
                                    {
                                        // The new record is re-read by the file ID returned from
                                        // the upload, and the preview reference is written back to
                                        // it.
                                        DataSet fileDataSet = DataService.OpenDataView(m_SetPrjValues, pDataModel.DataID, string.Format(DesignConst.DATA_PK + " = '{0}'", fileID));
                                        if (fileDataSet != null && fileDataSet.Tables[0].Rows.Count > 0)
                                        {
                                            fileDataSet.Tables[0].Rows[0][DesignConst.DATA_VIEWPIC] = viewPic;
                                            DataService.UpdateDataView(pDataModel.DataID, fileDataSet, out message);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show("上传文件" + Path.GetFileName(fileName) + "失败：" + message);
                            }
                        }
                        // After all uploads, only this folder's data children are reloaded (op 1),
                        // and the folder is expanded.
                        RefreshTreeNode(pTreeNode, 1, true);
                    }
                }
            }
            else
            {
                // Non-file folders open an add form, and its completion callback refreshes the
                // folder's data children.
                DataService.OpenAddForm(pTreeNode.Text, pDataModel.DataID, pDetailModel.DetailColumns, masterValue, null, delegate (object ss, EventArgs ee)
                {
                    RefreshTreeNode(pTreeNode, 1, true);
                });
            }
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        private void mtgEdit_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            DataRow subDataRow = treeNode.Tag as DataRow;
            DataModel dataModel = GetDataModel(treeNode);
            // The primary key column comes from the parent folder's model. After saving, the
            // parent's data children are reloaded.
            string primaryKey = subDataRow[dataModel.getPrimaryKey()].ToString();
            DataService.OpenDataForm(treeNode.Text, dataModel.DataID, primaryKey, false, null, delegate (object ss, EventArgs ee)
            {
                RefreshTreeNode(treeNode.Parent, 1, true);
            });
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        private void mtgDeleteData_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            string message = null;
            DialogResult diag = BIMHelper.ShowQuestion(DesignRes.CONFIRM_DELETE_NODE);
            if (diag == DialogResult.Yes)
            {
                DataRow dr = treeNode.Tag as DataRow;
                DataModel dataModel = GetDataModel(treeNode);
                // Deletes on the server by primary key and reloads the parent's data children only
                // on success.
                object primaryKey = dr[dataModel.getPrimaryKey()];
                bool succ = DataService.DeleteDataView(dataModel.DataID, primaryKey, out message);
                if (succ)
                {
                    RefreshTreeNode(treeNode.Parent, 1, true);
                }
            }
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        private void miEdit_Click(object sender, EventArgs e)
        {
            mtgEdit_Click(sender, e);
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        private void miDelete2_Click(object sender, EventArgs e)
        {
            mtgDeleteData_Click(sender, e);
        }

        /// <summary>
        /// 添加树形节点
        /// </summary>
        private void miAdd_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            DataRow dr = treeNode.Tag as DataRow;
            FrmInput frm = new FrmInput();
            frm.TopMost = true;
            frm.labText.Text = "节点名称";
            // The input form is modeless, so the save runs in its FormClosing handler and only
            // when it closed with OK.
            frm.FormClosing += delegate (object ss, FormClosingEventArgs ee)
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    string message = null;
                    string nodeName = frm.Input.Text.Trim();
                    // The server supplies a new-row template. Each of its rows gets the selected
                    // node as parent and the typed name.
                    DataSet insertDataSet = DataService.CreateDataViewRow(m_DataModel.DataID, false, out message);
                    if (insertDataSet != null)
                    {
                        // 插入树形节点，包括设置父节点
                        foreach (DataRow dataRow in insertDataSet.Tables[0].Rows)
                        {
                            dataRow[PIDField] = dr[IDField];
                            dataRow[NameField] = nodeName;
                        }
                        bool succ = DataService.UpdateDataView(m_DataID, insertDataSet, out message);
                        if (succ)
                        {
                            // Op 2 re-queries this node's children from the server, so the new
                            // node appears, and also reloads its data children.
                            RefreshTreeNode(treeNode, 2, true);
                        }
                        else
                        {
                            MessageBox.Show(DesignRes.NEW_NODE_ERROR + message);
                        }
                    }
                    else
                    {
                        MessageBox.Show(DesignRes.NEW_NODE_ERROR + message);
                    }
                }
            };
            frm.Show();
        }

        /// <summary>
        /// 修改树形节点
        /// </summary>
        private void miEdit2_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            DataRow dr = treeNode.Tag as DataRow;
            FrmInput frm = new FrmInput();
            frm.TopMost = true;
            frm.labText.Text = "节点名称";
            frm.Input.Text = treeNode.Text;
            frm.FormClosing += delegate (object ss, FormClosingEventArgs ee)
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    string message = null;
                    string nodeName = frm.Input.Text.Trim();
                    dr[NameField] = frm.Input.Text.Trim();
                    // The edited row is saved to the server, and the node text changes only when
                    // the save succeeds.
                    bool succ = DataService.UpdateDataView(m_DataID, dr, out message);
                    if (succ)
                    {
                        treeNode.Text = nodeName;
                    }
                    else
                    {
                        MessageBox.Show(DesignRes.MODIFY_NODE_ERROR + message);
                    }
                }
            };
            frm.Show();
        }

        /// <summary>
        /// 删除树形节点
        /// </summary>
        private void mtgDelete_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            // 可能包含有子节点，不使用清理虚拟节点
            ExpandTreeNodes(treeNode);
            // Only nodes with no children at all can be deleted.
            if (treeNode.Nodes.Count == 0)
            {
                DialogResult diag = BIMHelper.ShowQuestion(DesignRes.CONFIRM_DELETE_NODE);
                if (diag == DialogResult.Yes)
                {
                    #region 删除树列表节点
                    string message = null;
                    DataRow dr = treeNode.Tag as DataRow;
                    bool succ = DataService.DeleteDataView(m_DataID, dr[IDField], out message);
                    if (succ)
                    {
                        // After the server delete, the node is removed and its row is deleted and
                        // committed, so later Select calls no longer find it.
                        treeNode.Remove();
                        dr.Delete();
                        m_DataSet.AcceptChanges();
                    }
                    else
                    {
                        MessageBox.Show(DesignRes.DELETE_NODE_EXCEPTION+ message);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// 提取文件树形节点
        /// </summary>
        private void mtgFetch_Click(object sender, EventArgs e)
        {
            TreeNode treeNode = trvSolution.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            // 保存至文件夹
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "选择需要保存的目录";
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    List<TreeNode> fileTreeNodes = new List<TreeNode>();
                    using (new Progress(DesignRes.PROGRESS_COLLECT_FILE))
                    {
                        // Collecting can expand every unloaded folder under the node, which may
                        // take many server requests; it runs behind a progress indicator.
                        CollectFileNodes(treeNode, fileTreeNodes);
                    }
                    if (fileTreeNodes.Count == 0)
                    {
                        BIMHelper.ShowMessage(DesignRes.NO_FILE);
                        return;
                    }
                    foreach (TreeNode fileTreeNode in fileTreeNodes)
                    {
                        // Each file is saved under the chosen folder, module name and FTP path.
                        // Existing copies are kept unless flagged updated, and missing file IDs
                        // are skipped silently.
                        DownloadFile(fileTreeNode, false, true, fbd.SelectedPath);
                    }
                }
            }
        }

        #region IDisposable members

        /// <summary>
        /// 释放非托管资源对象
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the context menus and image list created
            // with it.
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #endregion IDisposable members

        #region Windows Form Designer generated code

        public EZTreeViewPanel()
        {
            InitializeComponent();
            // m_Session is the CAD session that InsertBlock uses to find the current drawing and
            // insert blocks into it.
            m_Session = new AutoCADKit();
        }

        /// <summary>
        /// Creates the controls and menus and wires their events. Each menu is attached to nodes
        /// later by CreateTreeNode or LoadDataNodes, not here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EZTreeViewPanel));
            this.trvSolution = new System.Windows.Forms.TreeView();
            this.PrjToolBar = new System.Windows.Forms.ToolStrip();
            this.btnFilter = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.btnArchBorrow = new System.Windows.Forms.ToolStripButton();
            this.cmsFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mtgInsert = new System.Windows.Forms.ToolStripMenuItem();
            this.mtgInsertRef = new System.Windows.Forms.ToolStripMenuItem();
            this.mtgOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.miModify = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsData = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mtgRead = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete2 = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsArchBorrow = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mtgArchBorrow = new System.Windows.Forms.ToolStripMenuItem();
            this.mtgReadFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.miEdit2 = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mtgFetch = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mtgUploadFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ilsImages = new System.Windows.Forms.ImageList(this.components);
            this.PrjToolBar.SuspendLayout();
            this.cmsFile.SuspendLayout();
            this.cmsData.SuspendLayout();
            this.cmsArchBorrow.SuspendLayout();
            this.cmsFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // trvSolution
            // 
            this.trvSolution.AllowDrop = true;
            this.trvSolution.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvSolution.ImageIndex = 0;
            this.trvSolution.ImageList = this.ilsImages;
            this.trvSolution.Location = new System.Drawing.Point(0, 25);
            this.trvSolution.Name = "trvSolution";
            this.trvSolution.SelectedImageIndex = 0;
            this.trvSolution.Size = new System.Drawing.Size(299, 394);
            this.trvSolution.TabIndex = 1;
            this.trvSolution.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.trvSolution_NodeMouseDoubleClick);
            this.trvSolution.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.trvSolution_BeforeExpand);
            this.trvSolution.DragDrop += new System.Windows.Forms.DragEventHandler(this.trvSolution_DragDrop);
            this.trvSolution.DragEnter += new System.Windows.Forms.DragEventHandler(this.trvSolution_DragEnter);
            this.trvSolution.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.trvSolution_NodeMouseClick);
            this.trvSolution.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.trvSolution_ItemDrag);
            // 
            // PrjToolBar
            // 
            this.PrjToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFilter,
            this.btnSearch,
            this.btnArchBorrow});
            this.PrjToolBar.Location = new System.Drawing.Point(0, 0);
            this.PrjToolBar.Name = "toolBar";
            this.PrjToolBar.Size = new System.Drawing.Size(299, 25);
            this.PrjToolBar.TabIndex = 7;
            this.PrjToolBar.Text = "toolStrip2";
            // 
            // btnFilter
            // 
            this.btnFilter.Image = ((System.Drawing.Image)(resources.GetObject("btnFilter.Image")));
            this.btnFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.ShowDropDownArrow = false;
            this.btnFilter.Size = new System.Drawing.Size(52, 22);
            this.btnFilter.Text = "刷新";
            this.btnFilter.Click += new System.EventHandler(this.mtgNav_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(52, 22);
            this.btnSearch.Text = "查询";
            this.btnSearch.Click += new System.EventHandler(this.mtgSearch_Click);
            // 
            // btnArchBorrow
            // 
            this.btnArchBorrow.Image = ((System.Drawing.Image)(resources.GetObject("btnArchBorrow.Image")));
            this.btnArchBorrow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnArchBorrow.Name = "btnArchBorrow";
            this.btnArchBorrow.Size = new System.Drawing.Size(79, 22);
            this.btnArchBorrow.Text = "模型借用";
            this.btnArchBorrow.Click += new System.EventHandler(this.btnArchBorrow_Click);
            // 
            // cmsFile
            // 
            this.cmsFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mtgInsert,
            this.mtgInsertRef,
            this.mtgOpen,
            this.toolStripSeparator3,
            this.miModify,
            this.miDelete});
            this.cmsFile.Name = "cmsFile";
            this.cmsFile.Size = new System.Drawing.Size(125, 120);
            this.cmsFile.Opening += new System.ComponentModel.CancelEventHandler(this.cmsFile_Opening);
            // 
            // mtgInsert
            // 
            this.mtgInsert.Name = "mtgInsert";
            this.mtgInsert.Size = new System.Drawing.Size(124, 22);
            this.mtgInsert.Text = "插入块";
            this.mtgInsert.Click += new System.EventHandler(this.mtgInsert_Click);
            // 
            // mtgInsertRef
            // 
            this.mtgInsertRef.Name = "mtgInsertRef";
            this.mtgInsertRef.Size = new System.Drawing.Size(124, 22);
            this.mtgInsertRef.Text = "插入外部参照";
            this.mtgInsertRef.Click += new System.EventHandler(this.mtgInsert_Click);
            // 
            // mtgOpen
            // 
            this.mtgOpen.Name = "mtgOpen";
            this.mtgOpen.Size = new System.Drawing.Size(124, 22);
            this.mtgOpen.Text = "打开文件";
            this.mtgOpen.Click += new System.EventHandler(this.mtgOpen_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(121, 6);
            // 
            // miModify
            // 
            this.miModify.Name = "miModify";
            this.miModify.Size = new System.Drawing.Size(124, 22);
            this.miModify.Text = "修改";
            this.miModify.Click += new System.EventHandler(this.mtgEdit_Click);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.Size = new System.Drawing.Size(124, 22);
            this.miDelete.Text = "删除节点";
            this.miDelete.Click += new System.EventHandler(this.mtgDeleteData_Click);
            // 
            // cmsData
            // 
            this.cmsData.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mtgRead,
            this.toolStripSeparator4,
            this.miEdit,
            this.miDelete2});
            this.cmsData.Name = "cmsData";
            this.cmsData.Size = new System.Drawing.Size(101, 76);
            this.cmsData.Opening += new System.ComponentModel.CancelEventHandler(this.cmsData_Opening);
            // 
            // mtgRead
            // 
            this.mtgRead.Name = "mtgRead";
            this.mtgRead.Size = new System.Drawing.Size(100, 22);
            this.mtgRead.Text = "查看草图";
            this.mtgRead.Click += new System.EventHandler(this.mtgRead_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(97, 6);
            // 
            // miEdit
            // 
            this.miEdit.Name = "miEdit";
            this.miEdit.Size = new System.Drawing.Size(100, 22);
            this.miEdit.Text = "修改";
            this.miEdit.Click += new System.EventHandler(this.miEdit_Click);
            // 
            // miDelete2
            // 
            this.miDelete2.Name = "miDelete2";
            this.miDelete2.Size = new System.Drawing.Size(100, 22);
            this.miDelete2.Text = "删除";
            this.miDelete2.Click += new System.EventHandler(this.miDelete2_Click);
            // 
            // cmsArchBorrow
            // 
            this.cmsArchBorrow.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mtgArchBorrow,
            this.mtgReadFile});
            this.cmsArchBorrow.Name = "cmsArchBorrow";
            this.cmsArchBorrow.Size = new System.Drawing.Size(149, 48);
            this.cmsArchBorrow.Opening += new System.ComponentModel.CancelEventHandler(this.cmsArchBorrow_Opening);
            // 
            // mtgArchBorrow
            // 
            this.mtgArchBorrow.Name = "mtgArchBorrow";
            this.mtgArchBorrow.Size = new System.Drawing.Size(148, 22);
            this.mtgArchBorrow.Text = "添加到(建筑BIM模型)";
            this.mtgArchBorrow.Click += new System.EventHandler(this.mtgArchBorrow_Click);
            // 
            // mtgReadFile
            // 
            this.mtgReadFile.Name = "mtgReadFile";
            this.mtgReadFile.Size = new System.Drawing.Size(148, 22);
            this.mtgReadFile.Text = "查看链接文件";
            this.mtgReadFile.Click += new System.EventHandler(this.mtgReadFile_Click);
            // 
            // cmsFolder
            // 
            this.cmsFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAdd,
            this.miEdit2,
            this.miDelete3,
            this.toolStripSeparator1,
            this.mtgFetch,
            this.toolStripSeparator,
            this.mtgUploadFile});
            this.cmsFolder.Name = "contextMenuStrip2";
            this.cmsFolder.Size = new System.Drawing.Size(125, 126);
            this.cmsFolder.Opening += new System.ComponentModel.CancelEventHandler(this.cmsFolder_Opening);
            // 
            // miAdd
            // 
            this.miAdd.Name = "miAdd";
            this.miAdd.Size = new System.Drawing.Size(124, 22);
            this.miAdd.Text = "新建节点";
            this.miAdd.Click += new System.EventHandler(this.miAdd_Click);
            // 
            // miEdit2
            // 
            this.miEdit2.Name = "miEdit2";
            this.miEdit2.Size = new System.Drawing.Size(124, 22);
            this.miEdit2.Text = "修改节点";
            this.miEdit2.Click += new System.EventHandler(this.miEdit2_Click);
            // 
            // miDelete3
            // 
            this.miDelete3.Name = "miDelete3";
            this.miDelete3.Size = new System.Drawing.Size(124, 22);
            this.miDelete3.Text = "删除节点";
            this.miDelete3.Click += new System.EventHandler(this.mtgDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(121, 6);
            // 
            // mtgFetch
            // 
            this.mtgFetch.Name = "mtgFetch";
            this.mtgFetch.Size = new System.Drawing.Size(124, 22);
            this.mtgFetch.Text = "提取所有文件";
            this.mtgFetch.Click += new System.EventHandler(this.mtgFetch_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(121, 6);
            // 
            // mtgUploadFile
            // 
            this.mtgUploadFile.Name = "mtgUploadFile";
            this.mtgUploadFile.Size = new System.Drawing.Size(124, 22);
            this.mtgUploadFile.Text = "上传文件";
            this.mtgUploadFile.Click += new System.EventHandler(this.mtgUploadFile_Click);
            // 
            // ilsImages
            // 
            this.ilsImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsImages.ImageStream")));
            this.ilsImages.TransparentColor = System.Drawing.Color.Empty;
            // 
            // EZTreeViewPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.trvSolution);
            this.Controls.Add(this.PrjToolBar);
            this.Name = "EZTreeViewPanel";
            this.Size = new System.Drawing.Size(299, 419);
            this.PrjToolBar.ResumeLayout(false);
            this.PrjToolBar.PerformLayout();
            this.cmsFile.ResumeLayout(false);
            this.cmsData.ResumeLayout(false);
            this.cmsArchBorrow.ResumeLayout(false);
            this.cmsFolder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView trvSolution;
        /// <summary>
        /// The toolbar is public, unlike the other designer fields, so code outside this class can
        /// reach it.
        /// </summary>
        public System.Windows.Forms.ToolStrip PrjToolBar;
        private System.Windows.Forms.ToolStripDropDownButton btnFilter;
        private System.Windows.Forms.ContextMenuStrip cmsFile;
        private System.Windows.Forms.ToolStripMenuItem mtgOpen;
        private System.Windows.Forms.ToolStripMenuItem mtgInsert;
        private System.Windows.Forms.ContextMenuStrip cmsData;
        private System.Windows.Forms.ToolStripMenuItem mtgRead;
        private System.Windows.Forms.ToolStripButton btnArchBorrow;
        private System.Windows.Forms.ContextMenuStrip cmsArchBorrow;
        private System.Windows.Forms.ToolStripMenuItem mtgArchBorrow;
        private System.Windows.Forms.ToolStripMenuItem mtgReadFile;
        private System.Windows.Forms.ContextMenuStrip cmsFolder;
        private System.Windows.Forms.ToolStripMenuItem mtgUploadFile;
        private System.Windows.Forms.ToolStripMenuItem miModify;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem miEdit;
        private System.Windows.Forms.ToolStripMenuItem miDelete2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem miAdd;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem miEdit2;
        private System.Windows.Forms.ToolStripMenuItem miDelete3;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ToolStripMenuItem mtgInsertRef;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mtgFetch;
        private System.Windows.Forms.ImageList ilsImages;
        #endregion
    }
}
