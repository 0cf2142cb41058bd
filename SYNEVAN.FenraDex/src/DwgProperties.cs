/*
 * Runs three client-side jobs around CAD drawings. DwgProperties updates drawing-frame attributes:
 * each StartUpdate overload builds or fetches a file descriptor XML and a properties XML,
 * BatchUpdateDwgBlock may confirm with the user and offer an edit form, and DoWork passes both
 * strings to a BIMSession and reports through the UpdateStart, UpdateCompleted and UpdateCancel
 * events. LoginInfo keeps login fields as an XML file in the design directory and moves an older
 * copy from the startup folder on first read. OnlineCheck walks a task's drawing nodes one at a
 * time, extracts check data, uploads the submit files and records them, then raises SaveCompleted
 * after the last node.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Xml.Serialization;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;


namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 定义处理CAD图纸框属性相关的属性与方法
    /// </summary>
    public class DwgProperties
    {
        internal string PrintBatch;
        internal bool isBarCode;
        internal string unplotlayer;
        internal string ErrorMessage;
        internal bool Result;
        internal bool CloseFile;

        /// <summary>
        /// 存储图纸框属性的数据集
        /// </summary>
        public DataSet DrawingInfo { get; set; }

        /// <summary>
        /// Set once by the constructor; only the tree-node overload of StartUpdate sends it to
        /// GetDwgUpdateFrameProperties as the catalog argument.
        /// </summary>
        private readonly int m_catalogid;

        public DwgProperties(int catalogid)
        {
            m_catalogid = catalogid;
        }

        public int CatalogID
        {
            get { return m_catalogid; }
        }

        /// <summary>
        /// 发生在批量更新完成之后
        /// </summary>
        public event EventHandler UpdateCompleted;

        /// <summary>
        /// 发生在用户取消批量更新时
        /// </summary>
        public event EventHandler UpdateCancel;

        /// <summary>
        /// 发生在批量更新开始之前
        /// </summary>
        public event EventHandler UpdateStart;

        public string BatchUpdateDwgBlock_Files { get { return m_PropertiesXml; } }

        /// <summary>
        /// Holds whatever properties XML was stored last: the value given to StartUpdate, the
        /// PropertiesXml cell read in BatchUpdateDwgBlock, or the edit form's result. It is null
        /// after the user cancels that form.
        /// </summary>
        public string BatchUpdateDwgBlock_Properties { get { return m_PropertiesXml; } }

        /// <summary>
        /// 图框属性
        /// </summary>
        public object Tag;

        private string m_dwgfile;
        private string m_PropertiesXml;

        private bool m_HideCheckInfo = false;
        /// <summary>
        /// When true, BatchUpdateDwgBlock skips the confirmation question and goes on as if the
        /// user had answered Yes.
        /// </summary>
        public bool HideCheckInfo
        {
            set
            {
                m_HideCheckInfo = value;
            }
            get
            {
                return m_HideCheckInfo;
            }
        }

        private string m_SpecName = null;
        /// <summary>
        /// Null unless set. The three query-based StartUpdate overloads pass it to DataUtility, so
        /// it must be assigned before they are called.
        /// </summary>
        public string SpecName
        {
            get { return m_SpecName; }
            set { m_SpecName = value; }
        }

        /// <summary>
        /// 当前需要更新属性的图纸
        /// </summary>
        private TreeNode m_FileNode;

        /// <summary>
        /// 获取当前需要更新属性的图纸
        /// </summary>
        public TreeNode FileNode { get { return m_FileNode; } }

        /// <summary>
        /// Set to true only when the user closes the properties edit form without OK. It is reset
        /// to false each time a confirmed update begins.
        /// </summary>
        private bool m_isUserCancel = false;

        public bool IsUserCancelPrint { get { return m_isUserCancel; } }



        /// <summary>
        /// Requires the node's Tag to be a DesignNodeTag, because GetFileID is called on the cast
        /// result. The file ID comes from the tag and the path from the design panel; both are
        /// stored before the call is delegated.
        /// </summary>
        public void StartUpdate(TreeNode fileNode, string propertiesXml)
        {
            m_FileNode = fileNode;
            BIMDesignPanel.DesignNodeTag tag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
            m_fileid = tag.GetFileID();
            m_filepath = BIMDesignPanel.Instance.GetFilePath(fileNode);
            StartUpdate(m_fileid, m_filepath, propertiesXml);

        }

        /// <summary>
        /// Goes straight to DoWork. There is no confirmation, no edit form and no UpdateStart event
        /// here; those happen only on the BatchUpdateDwgBlock path.
        /// </summary>
        public void StartUpdate(int fileid, string filepath, string propertiesXml)
        {
            string filepath2 = filepath;
            m_fileid = fileid;
            m_filepath = filepath2;
            // The descriptor built here is what DoWork later passes to the session as its first
            // string.
            m_dwgfile = GetDwgFileXml(fileid, filepath2);
            m_PropertiesXml = propertiesXml;
            DoWork();
        }

        private string GetDwgFileXml(int fileid, string filepath)
        {
            // For example, fileid 12 and path D:\w\a.dwg produce
            // <xml><fid>12</fid><dataFilePath>D:\w\a.dwg</dataFilePath></xml>. The path text is
            // inserted exactly as given.
            return string.Format("<xml><fid>{0}</fid><dataFilePath>{1}</dataFilePath></xml>", fileid, filepath);
        }

        /// <summary>
        /// 批量更新图纸属性
        /// </summary>
        /// <param name="dsResult"></param>
        private void BatchUpdateDwgBlock(DataSet dsResult, bool toSelectPropertiesXml, string errMsg)
        {
            string title = "确认批量更新属性";

            // A null result with no error text is treated as nothing to do and raises
            // UpdateCompleted. A null result with error text shows the message and raises
            // UpdateCancel instead.
            if (dsResult == null)
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    OnCancelUpdate();
                }
                else
                {
                    BIMHelper.ShowMessage(errMsg);
                    OnUpdateCancel();
                }
                return;
            }
            else if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
            {
                // A result with no table, or with an empty first table, ends quietly through
                // UpdateCompleted rather than UpdateCancel.
                OnCancelUpdate();
                return;
            }

            // Starts as Yes so that when toSelectPropertiesXml is false, no question is asked and
            // the update goes ahead.
            DialogResult result = DialogResult.Yes;
            // Only the first row of the first table is read; a null DataSet, a missing table and
            // an empty table are handled above.
            DataRow dataRow = dsResult.Tables[0].Rows[0];
            // The row must contain the columns rstMessage, dwgFile and PropertiesXml, or the
            // DataRow indexer throws. An empty rstMessage means there is nothing to update, and
            // the method ends in UpdateCompleted.
            string questionString = dataRow["rstMessage"].ToString();

            if (!string.IsNullOrEmpty(questionString))
            {
                if (toSelectPropertiesXml)
                {
                    string enableUpdateSpecTree = BIMConfig.GetBIMValue(BIMConfig.INT_EnabledUpdateSpecTree);

                    // The prompt is skipped only when the setting equals "0" exactly or
                    // HideCheckInfo is set. Any other setting, including null, asks the user.
                    if (enableUpdateSpecTree == "0" || HideCheckInfo)
                    {
                        result = DialogResult.Yes;
                    }
                    else
                    {
                        // Any answer other than Yes raises UpdateCancel and stops before the
                        // fields are touched.
                        result = BIMHelper.ShowQuestion(questionString, title, MessageBoxButtons.YesNo);
                        if (result != DialogResult.Yes)
                        {
                            OnUpdateCancel();
                            return;
                        }
                    }
                }

                if (result == DialogResult.Yes)
                {

                    m_isUserCancel = false;

                    // These values replace the ones StartUpdate stored. The query-based overloads
                    // write the fid/dataFilePath descriptor into the PropertiesXml cell before
                    // this point, so that descriptor becomes m_PropertiesXml.
                    m_dwgfile = dataRow["dwgFile"].ToString();
                    m_PropertiesXml = dataRow["PropertiesXml"].ToString();

                    // Both strings must be non-empty for work to start; otherwise the method ends
                    // through UpdateCompleted.
                    if (!string.IsNullOrEmpty(m_dwgfile) && !string.IsNullOrEmpty(m_PropertiesXml))
                    {
                        // Either configuration flag is enough to offer the edit form.
                        if (BIMConfig.UserSelectUpdateProperties || BIMConfig.EnableChangeUpdateProperties)
                        {
                            using (SYNEVAN.FenraDex.CADExt.Forms.FrmPropertiesXml frmPXm = new CADExt.Forms.FrmPropertiesXml(m_PropertiesXml))
                            {
                                // When GetUserCount returns 0, the form is never shown and the
                                // properties XML is used as read from the row.
                                if (frmPXm.GetUserCount() != 0)
                                {
                                    // OK replaces the XML with the edited version. Any other
                                    // result marks a user cancel, clears the XML and raises
                                    // UpdateCancel without ever raising UpdateStart.
                                    if (frmPXm.ShowDialog2() == DialogResult.OK)
                                    {
                                        m_PropertiesXml = frmPXm.GetNewProperties();
                                    }
                                    else
                                    {
                                        m_isUserCancel = true;
                                        m_PropertiesXml = null;
                                        result = DialogResult.No;
                                        OnUpdateCancel();
                                        return;
                                    }
                                }
                            }
                        }

                        // UpdateStart fires only on this confirmed path, immediately before
                        // DoWork.
                        if (UpdateStart != null)
                        {
                            UpdateStart(this, EventArgs.Empty);
                        }
                        DoWork();
                    }
                    else
                    {
                        OnCancelUpdate();
                    }
                }
            }
            else
            {
                OnCancelUpdate();
            }
        }

        /// <summary>
        /// fristStart becomes toSelectPropertiesXml, so false skips the question. The query is
        /// keyed by catalog ID, the node's filedataname column, the current user ID and SpecName.
        /// The DataSet is disposed when BatchUpdateDwgBlock returns, and by then the strings it
        /// needs are already held in fields.
        /// </summary>
        public void StartUpdate(TreeNode fileNode, bool fristStart)
        {
            string errMsg = null;
            m_FileNode = fileNode;
            m_filepath = BIMDesignPanel.Instance.GetFilePath(fileNode);
            string postName = WebService.s_UserID;
            BIMDesignPanel.DesignNodeTag tag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
            string filedataname = tag.FileDataRow["filedataname"].ToString();
            using (DataSet result = DataUtility.GetDwgUpdateFrameProperties(m_catalogid, filedataname, postName, SpecName, ref errMsg))
            {
                BatchUpdateDwgBlock(result, fristStart, errMsg);
            }
        }

        /// <summary>
        /// Stores the file ID and path first, because DoWork later closes the document by
        /// m_filepath.
        /// </summary>
        public void StartUpdate(string proj_id, bool fristStart, int fileid, string filepath)
        {
            string errMsg = null;
            m_fileid = fileid;
            m_filepath = filepath;
            using (DataSet result = DataUtility.GetDwgUpdateFrameProperties2(proj_id, WebService.s_UserID, SpecName, ref errMsg))
            {
                const string PROP_COLUMN_NAME = "PropertiesXml";
                // Overwrites the first row's PropertiesXml cell with the file descriptor before
                // BatchUpdateDwgBlock reads it. The Columns.Contains check prevents an
                // ArgumentException when the query returns no such column.
                if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0 && result.Tables[0].Columns.Contains(PROP_COLUMN_NAME))
                {
                    result.Tables[0].Rows[0][PROP_COLUMN_NAME] = GetDwgFileXml(fileid, filepath);
                }

                BatchUpdateDwgBlock(result, fristStart, errMsg);
            }
        }

        /// <summary>
        /// The file ID is fixed at 0 here, so the descriptor carries &lt;fid&gt;0&lt;/fid&gt;.
        /// errMsg is never filled, so a null result ends in UpdateCompleted rather than a message.
        /// The confirmation question is always allowed.
        /// </summary>
        public void StartUpdate(DataSet dsPropertys, string filepath)
        {
            m_fileid = 0;
            m_filepath = filepath;
            string errMsg = null;
            using (DataSet result = DataUtility.GetFileAttrXmlByDataID(dsPropertys, SpecName))
            {
                const string PROP_COLUMN_NAME = "PropertiesXml";
                if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0 && result.Tables[0].Columns.Contains(PROP_COLUMN_NAME))
                {
                    result.Tables[0].Rows[0][PROP_COLUMN_NAME] = GetDwgFileXml(0, filepath);
                }
                BatchUpdateDwgBlock(result, true, errMsg);
            }
        }

        public void StartUpdate(DataRow digitalPlotTaskRow, string moduleid, string filepath)
        {
            int plottaskid = 0;
            m_fileid = 0;
            m_filepath = filepath;
            // A null row or an empty plottaskid gives a task ID of 0. Non-numeric text makes
            // Convert.ToInt32 throw a FormatException.
            if (digitalPlotTaskRow != null && digitalPlotTaskRow["plottaskid"].ToString().Length > 0)
            {
                plottaskid = Convert.ToInt32(digitalPlotTaskRow["plottaskid"]);
            }
            string errMsg = null;
            // errMsg stays null, so a null result from this query also ends quietly through
            // UpdateCompleted.
            using (DataSet result = DataUtility.GetDigitalPlotFileAttrXml(plottaskid, moduleid))
            {
                const string PROP_COLUMN_NAME = "PropertiesXml";

                if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0 && result.Tables[0].Columns.Contains(PROP_COLUMN_NAME))
                {
                    result.Tables[0].Rows[0][PROP_COLUMN_NAME] = GetDwgFileXml(0, filepath);
                }

                BatchUpdateDwgBlock(result, true, errMsg);
            }
        }

        /// <summary>
        /// m_fileid and m_filepath are written by every StartUpdate overload. m_filepath is the
        /// document that DoWork asks the session to close.
        /// </summary>
        private int m_fileid;
        private string m_filepath;
        /// <summary>
        /// 开始更新动作
        /// </summary>
        private void DoWork()
        {
            // Despite its name, sql holds the file descriptor XML built by GetDwgFileXml or read
            // from the dwgFile column.
            string sql = m_dwgfile;
            string data = m_PropertiesXml;
            DoWork(sql, data);
        }

        private void DoWork(string sql, string propertiesXml)
        {
            try
            {
                // Both strings must be non-empty; otherwise the update only signals completion.
                if (!string.IsNullOrEmpty(sql) && !string.IsNullOrEmpty(propertiesXml))
                {
                    bool isfileOpend = false;
                    BIMSession session = BIMSession.Create();
                    // The session reports through isfileOpend whether it opened the drawing
                    // itself. DrawingInfo is passed as it stands and may still be null if no
                    // caller set it.
                    session.UpdateDwgProperty(DrawingInfo, sql, propertiesXml, ref isfileOpend);

                    // UpdateCompleted is raised before the session closes the file, so handlers
                    // run while that drawing may still be open in CAD.
                    OnCancelUpdate();
                    if (isfileOpend)
                    {
                        //当CAD文件执行属性更新后，须保存当前图形
                        string filePath = m_filepath;
                        // The document is closed only when the session reported opening it, so a
                        // drawing the user already had open stays open.
                        session.Close(filePath);
                    }
                }
                else
                {
                    OnCancelUpdate();
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and shown. Neither UpdateCompleted nor UpdateCancel is
                // raised in this case.
                Log.Write(ex);
                BIMHelper.ShowMessage("在CAD程序中获取布局属性失败: " + ex.Message);
            }
        }

        /// <summary>
        /// Despite its name, this raises UpdateCompleted. It covers both a finished update and the
        /// nothing-to-do cases.
        /// </summary>
        private void OnCancelUpdate()
        {
            if (UpdateCompleted != null)
            {
                UpdateCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises UpdateCancel, used when the user declines or when an error message was shown.
        /// </summary>
        private void OnUpdateCancel()
        {
            if (UpdateCancel != null)
            {
                UpdateCancel(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// 程序初始化后第一次登录的参数，比如登录的用户名
    /// </summary>
    [Serializable] //序列化到一个xml文件中
    public class LoginInfo
    {
        /// <summary>
        /// Plain file name resolved against BIMHelper.DesignDirectory on every read and save.
        /// </summary>
        private static string s_filename = "FenraDex.Login";
        public string Orguid;
        public string Account;
        public string Pwd;
        public string RememberPwd;
        public int NetType;

        public int GarbledChecked;

        /// <summary>
        /// Holds the object last returned by Read or passed to Save. It is static, so XmlSerializer
        /// never writes it.
        /// </summary>
        [XmlIgnore]
        public static LoginInfo s_Instance = null;

        public static LoginInfo Read()
        {
            LoginInfo result = null;
            string interoperabilitySettings = Path.Combine(BIMHelper.DesignDirectory, s_filename);
            // Moves an older file from the startup folder into the design directory. This happens
            // only when the design-directory copy is absent and the old one exists, and the old
            // copy is deleted after copying.
            if (!File.Exists(interoperabilitySettings))
            {
                string path = Path.Combine(Application.StartupPath, s_filename);
                if (File.Exists(path))
                {
                    FileService.CopyFile(path, interoperabilitySettings, true);
                    FileService.DeleteFile(path);
                }
            }
            if (File.Exists(interoperabilitySettings))
            {
                // Any deserialization error is swallowed, so a damaged file yields a default
                // LoginInfo rather than an exception.
                try
                {
                    XmlSerializer xmlser = new XmlSerializer(typeof(LoginInfo));
                    using (Stream stream = File.OpenRead(interoperabilitySettings))
                    {
                        result = xmlser.Deserialize(stream) as LoginInfo;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (result == null)
            {
                result = new LoginInfo();
            }
            // s_Instance is assigned on every call, whether the result was read from disk or newly
            // created.
            s_Instance = result;
            return result;
        }

        /// <summary>
        /// 保存用户登录信息
        /// </summary>
        /// <param name="loginInfo"></param>
        public static void Save(LoginInfo loginInfo)
        {
            s_Instance = loginInfo;
            string interoperabilitySettings = Path.Combine(BIMHelper.DesignDirectory, s_filename);
            XmlSerializer xmlser = new XmlSerializer(typeof(LoginInfo));
            // FileMode.Create truncates an existing file, so the file always holds exactly the
            // last saved object.
            using (Stream stream = File.Open(interoperabilitySettings, FileMode.Create, FileAccess.ReadWrite))
            {
                xmlser.Serialize(stream, loginInfo);
            }
        }

    }

    /// <summary>
    /// Walks one task's drawing nodes in order through a chain of calls: SaveOnlineCheckInfo
    /// handles the current node, then SaveNextOnlineCheckInfo advances. The chain stops early when
    /// m_LastTreeNodeUploadDwgFile is set.
    /// </summary>
    internal class OnlineCheck
    {
        /// <summary>
        /// A file row is handled in the DWG branch only when its table has a column with this name.
        /// </summary>
        private string m_UploadFileFiledName = "UploadFile";

        /// <summary>
        /// 图纸节点
        /// </summary>
        private TreeNode m_TaskNode;

        /// <summary>
        /// 图纸节点
        /// </summary>
        public TreeNode TaskNode { get { return m_TaskNode; } }

        /// <summary>
        /// 工作项信息
        /// </summary>
        private DataRow m_TaskRow;

        /// <summary>
        /// 工作项信息
        /// </summary>
        public DataRow TaskRow { get { return m_TaskRow; } }

        /// <summary>
        /// 当前正在处理的图纸节点
        /// </summary>
        private TreeNode m_CurrentNode;

        /// <summary>
        /// 是否处于实时审查过程中
        /// </summary>
        public bool IsRealTimeCheck { get { return this.TaskRow == null; } }

        /// <summary>
        /// 获取工作项ID
        /// </summary>
        public int WorkItemID
        {
            get
            {
                // Returns -1 during a real-time check, when there is no task row.
                if (this.TaskRow == null)
                {
                    return -1;
                }
                else return BIMHelper.GetWorkItemID(m_TaskRow);
            }
        }

        /// <summary>
        /// 工作项名称
        /// </summary>
        public string WorkItemName
        {
            get
            {
                // Returns null during a real-time check; otherwise it reads the task-node column
                // of the task row.
                if (this.TaskRow == null)
                {
                    return null;
                }
                else return this.TaskRow[BIMDesignPanel.WfTaskNodeField].ToString();
            }
        }

        /// <summary>
        /// 当状态审查数据保存完成后
        /// </summary>
        public event EventHandler SaveCompleted;

        /// <summary>
        /// 所有需要处理的图纸节点
        /// </summary>
        private List<TreeNode> m_allFileNodes;

        /// <summary>
        /// 需要提交的文件（路径列表）
        /// </summary>
        private List<string> m_CadFileList;

        /// <summary>
        /// 需要提交的文件列表
        /// </summary>
        public List<string> SubmitFiles { get { return m_CadFileList; } }

        /// <summary>
        /// Loaded once, for the first non-real-time node, and then shared across nodes.
        /// CreateSubmitFiles receives it by reference and may replace it.
        /// </summary>
        private DataSet m_RootCadDataSet = null;

        /// <summary>
        /// 是否为底图
        /// </summary>
        private bool m_IsRootCad = false;

        /// <summary>
        /// Filled by CreateSubmitFiles through a ref argument, then sent with every AddECheckSubmit
        /// call.
        /// </summary>
        private string m_RootCadPath = null;

        /// <summary>
        /// Computed together with m_RootCadDataSet. It decides whether the DWG branch asks
        /// GetOnlineCheckText for check-point text.
        /// </summary>
        private bool m_ExistsECheckPoints = false;

        /// <summary>
        /// Once true, SaveNextOnlineCheckInfo returns without advancing or raising SaveCompleted.
        /// Nothing here resets it, so it ends the chain for this instance.
        /// </summary>
        private bool m_LastTreeNodeUploadDwgFile = false;

        /// <summary>
        /// 需要上传的dwg图纸数量
        /// </summary>
        private int m_UploadCheckDwgCount = 0;

        /// <summary>
        /// 需要上传的dwg图纸数量
        /// </summary>
        public int SubmitCount { get { return m_UploadCheckDwgCount; } }

        /// <summary>
        /// Object IDs produced by ExistsECheckPoints and passed to CreateSubmitFiles.
        /// </summary>
        private List<string> m_ObjectIds = null;

        /// <summary>
        /// 工作项节点为空时是实时审查，只处理给定的图纸节点
        /// </summary>
        public OnlineCheck(TreeNode taskNode, TreeNode fileNode)
        {
            m_TaskNode = taskNode;
            BIMDesignPanel.DesignNodeTag taskTag = taskNode == null ? null : taskNode.Tag as BIMDesignPanel.DesignNodeTag;
            m_TaskRow = taskTag == null ? null : taskTag.WFTaskDataRow;
            m_allFileNodes = new List<TreeNode>();
            m_CadFileList = new List<string>();
            // With a task node, the file nodes come from GetInclude. With only a file node, that
            // node is the whole list. With neither, the list is empty, m_CurrentNode is null and
            // SaveOnlineCheckInfo raises SaveCompleted at once.
            if (taskNode != null)
            {
                GetInclude(taskNode, fileNode);
            }
            else if (fileNode != null)
            {
                m_allFileNodes.Add(fileNode);
            }
            m_CurrentNode = m_allFileNodes.Count > 0 ? m_allFileNodes[0] : null;
        }

        /// <summary>
        /// 开始保存当前节点或下级节点中关联的图纸审核数据，当全部执行完毕后将调用OnSaveCompleted方法
        /// </summary>
        public void SaveOnlineCheckInfo()
        {
            if (m_CurrentNode == null)
            {
                if (SaveCompleted != null)
                {
                    SaveCompleted(this, EventArgs.Empty);
                }
            }
            else
            {
                // An index of 0, or -1 for a node not in the list, marks the start of a pass, so
                // earlier submit paths are cleared.
                if (m_allFileNodes.IndexOf(m_CurrentNode) <= 0)
                {
                    m_CadFileList.Clear();
                }
                BIMDesignPanel designPanel = BIMDesignPanel.Instance;
                if (this.IsRealTimeCheck)
                {
                    string fileName = designPanel.GetFilePath(m_CurrentNode);
                    // In real-time mode the drawing path serves both as the save name and as the
                    // data path.
                    SaveOnlineCheckInfo(false, fileName, fileName);
                }
                else
                {
                    int versionNo = 0;
                    string flowStepid = null;
                    // The value named catalogId is the file ID from GetTaskFileId; the out values
                    // are not used here.
                    int catalogId = GetCadTaskCatalogId(out flowStepid, out versionNo);

                    string wfTaskPath = designPanel.GetWfTaskFilePath(m_CurrentNode);

                    if (m_RootCadDataSet == null)
                    {
                        m_RootCadDataSet = designPanel.GetWfDataEntity(wfTaskPath);
                        m_ExistsECheckPoints = CheckService.ExistsECheckPoints(m_RootCadDataSet, catalogId, out m_ObjectIds);
                    }

                    // A missing task file is skipped, and the chain moves to the next node.
                    if (File.Exists(wfTaskPath))
                    {
                        string filename = wfTaskPath;

                        //如果是DWF文件读取zip文件。
                        bool isCompareDataDwf = Path.GetExtension(wfTaskPath).Equals(".dwf", StringComparison.OrdinalIgnoreCase);

                        // A .dwf file, with the extension matched case-insensitively, is unzipped
                        // first. UnZip replaces filename by reference with the extracted path.
                        if (isCompareDataDwf)
                        {
                            BIMHelper.UnZip(wfTaskPath, ref filename);
                        }

                        SaveOnlineCheckInfo(isCompareDataDwf, wfTaskPath, filename);
                    }
                    else
                    {
                        SaveNextOnlineCheckInfo();
                    }
                }
            }
        }

        private int GetTaskFileId(DataRow fileRow, out string flowStepId, out int fileVersionNo)
        {
            int fileId = 0;
            flowStepId = null;
            fileVersionNo = 0;
            // A null row returns file ID 0, a null step ID and version 0.
            if (fileRow == null)
            {
                return 0;
            }

            flowStepId = fileRow["FlowStepID"].ToString();

            // With a task row, the ID and version come from the link helpers. Without one, they
            // come from the FileID and FileProgressid columns, and only when FileID exists;
            // Convert.ToInt32 throws on DBNull there.
            if (this.TaskRow != null)
            {
                fileId = DataUtility.GetLinkFileID(fileRow);
                fileVersionNo = DataUtility.GetLinkFileVersionNo(fileRow);
            }
            else
            {
                if (fileRow.Table.Columns.Contains("FileID"))
                {
                    fileId = Convert.ToInt32(fileRow["FileID"]);
                    fileVersionNo = Convert.ToInt32(fileRow["FileProgressid"]);
                }
            }

            return fileId;
        }


        private int GetCadTaskCatalogId(out string flowStepId, out int fileVersionNo)
        {
            DataRow fileRow;
            BIMDesignPanel.DesignNodeTag tag = m_CurrentNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (this.IsRealTimeCheck)
                fileRow = tag.FileDataRow;
            else
                fileRow = tag.WFFileDataRow;

            return GetTaskFileId(fileRow, out flowStepId, out fileVersionNo);
        }

        /// <summary>
        /// 生成并上传审查提交文件，记录提交信息
        /// </summary>
        private void SaveOnlineCheckInfo(DataSet checkDataSet, DataRow fileRow, BIMSession session, string saveFileName, string compareDataFilePath, bool isCompareDataDwf, int workItemID, bool isFileOpened)
        {
            bool isCanceled = false;
            string errMsg = null;
            int versionNo = 0;
            string flowStepId = null;
            int fileId = GetTaskFileId(fileRow, out flowStepId, out versionNo);
            Dictionary<string, List<string>> submitFiles = null;
            try
            {
                // Returns a map from each local submit file to its object IDs. It may also rewrite
                // the task row, the root dataset, the root flag and the root path through ref
                // arguments.
                submitFiles = ECheckPoint.CreateSubmitFiles(saveFileName, fileId, versionNo, flowStepId, ref m_TaskRow, ref m_RootCadDataSet, ref m_IsRootCad, ref m_RootCadPath, ref isCanceled, m_ObjectIds);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("生成审查提交文件时发生错误");
                // A failure while generating files stops the whole chain, and SaveCompleted is
                // never raised.
                m_LastTreeNodeUploadDwgFile = true;
                return;
            }

            if (isCanceled || submitFiles == null)
            {
                // A cancel or a null map also stops the chain.
                m_LastTreeNodeUploadDwgFile = true;
            }
            else
            {
                int index = 0;
                BIMFile bimFile = new BIMFile("ECheck");
                foreach (string submitFile in submitFiles.Keys)
                {
                    // index counts within this call only, so isLast works per drawing. For
                    // example, with three keys only the third upload is recorded with isLast true.
                    index++;
                    m_UploadCheckDwgCount++;
                    string serverFileName = null;
                    List<string> objectIds = submitFiles[submitFile];
                    string fileName = Path.GetFileNameWithoutExtension(submitFile);
                    using (Progress progress = new Progress(bimFile.UploadStep, string.Format("正在上传第{0}个审查文件：{1}", m_UploadCheckDwgCount, flowStepId), false))
                    {
                        bool uploaded = bimFile.Upload(progress, submitFile, ref serverFileName, ref errMsg);
                        if (uploaded)
                        {
                            bool isLast = index == submitFiles.Keys.Count;
                            CheckService.AddECheckSubmit(flowStepId, fileId, versionNo, WorkItemID, fileName, serverFileName, m_RootCadPath, objectIds, isLast);
                        }
                        else
                        {
                            // Answering No stops the chain. Otherwise the failed file is left
                            // unrecorded and the loop moves to the next key.
                            DialogResult result = BIMHelper.ShowQuestion("上传审查文件失败：" + errMsg + "，是否继续？");
                            if (result == DialogResult.No)
                            {
                                m_LastTreeNodeUploadDwgFile = true;
                                return;
                            }
                        }
                    }
                }
                // The drawing is marked unchanged only after the loop finishes without a No.
                BIMDesignPanel.Instance.SetWfFileChanged(saveFileName, false);
            }
        }

        /// <summary>
        /// 处理审核批注数据和提交文件
        /// </summary>
        /// <param name="isCompareDataDwf">审核数据是否为DWF压缩文件</param>
        /// <param name="saveFileName">保存审核数据的命名前缀</param>
        /// <param name="compareDataFilePath">存储审核数据的路径，当实时审核时与saveFileName相同</param>
        private void SaveOnlineCheckInfo(bool isCompareDataDwf, string saveFileName, string compareDataFilePath)
        {
            try
            {
                bool isFileOpened = false;
                BIMSession session = BIMSession.Create();

                if (this.IsRealTimeCheck)
                {
                    // Real-time mode always asks for check-point text and uses the plain file row
                    // with work item -1.
                    DataSet submitDs = CadUtility.GetOnlineCheckText(compareDataFilePath, true, ref isFileOpened);
                    DataRow dr = (m_CurrentNode.Tag as BIMDesignPanel.DesignNodeTag).FileDataRow;
                    SaveOnlineCheckInfo(submitDs, dr, session, saveFileName, saveFileName, isCompareDataDwf, -1, isFileOpened);
                    BIMDesignPanel.Instance.SetWfFileChanged(saveFileName, false);
                    SaveNextOnlineCheckInfo();
                }
                else
                {
                    DataRow fileRow = (m_CurrentNode.Tag as BIMDesignPanel.DesignNodeTag).WFFileDataRow;
                    string tempFileId = BIMHelper.GetWfTaskFileID(fileRow);
                    string extension = Path.GetExtension(compareDataFilePath);

                    // Rows without a workflow file ID, non-DWG paths and tables without the upload
                    // column skip straight to the next node.
                    if (!string.IsNullOrEmpty(tempFileId) && BIMHelper.IsDWGFile(compareDataFilePath) && fileRow.Table.Columns.Contains(m_UploadFileFiledName))
                    {
                        DataRow drDefault = m_TaskRow;
                        int workItemID = BIMHelper.GetWorkItemID(drDefault);
                        string saveFiletePath = Path.GetDirectoryName(compareDataFilePath);
                        string fileExtName = Path.GetFileName(compareDataFilePath);

                        // For directory D:\w and file a.dwg, the two key files are
                        // D:\w\Dataa.dwg.xml and D:\w\compareDataa.dwg.xml.
                        string dataFileKey = Path.Combine(saveFiletePath, string.Format(@"Data{0}.xml", fileExtName));

                        string compareDataFileKey = Path.Combine(saveFiletePath, string.Format(@"compareData{0}.xml", fileExtName));

                        if (File.Exists(compareDataFileKey))
                        {
                            DataSet dsKeys = new DataSet();
                            dsKeys.ReadXml(compareDataFileKey);

                            // Both key files are deleted before submitting, so a later pass over
                            // this drawing takes the DWG branch instead.
                            FileService.DeleteFile(dataFileKey);

                            FileService.DeleteFile(compareDataFileKey);

                            SaveOnlineCheckInfo(dsKeys, fileRow, session, compareDataFilePath, dataFileKey, isCompareDataDwf, workItemID, true);

                            SaveNextOnlineCheckInfo();
                        }
                        else
                        {
                            //dwg图纸的处理方式
                            m_CadFileList.Add(compareDataFilePath);
                            // The path joins SubmitFiles before the existence check. A missing or
                            // read-only file is still marked unchanged and the chain moves on
                            // without extraction.
                            FileInfo fileInfo = new FileInfo(compareDataFilePath);

                            if (fileInfo.Exists)
                            {
                                if (!FileService.IsReadOnlyFile(fileInfo))
                                {
                                    bool isDocumentOpen = session.IsDocumentOpen(compareDataFilePath);
                                    DataSet submitDs = CadUtility.GetOnlineCheckText(compareDataFilePath, m_ExistsECheckPoints, ref isFileOpened);

                                    SaveOnlineCheckInfo(submitDs, fileRow, session, compareDataFilePath, saveFileName, isCompareDataDwf, workItemID, isFileOpened);
                                }
                            }

                            BIMDesignPanel.Instance.SetWfFileChanged(saveFileName, false);
                            SaveNextOnlineCheckInfo();
                        }
                    }
                    else
                    {
                        SaveNextOnlineCheckInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                //抛出终止更新的异常
                if (string.Equals(ex.Message, BIMSession.ErrorCancelUpdate, StringComparison.OrdinalIgnoreCase))
                {
                    // The cancel-update message is passed up to the caller. Other errors are
                    // logged and shown, and the chain does not continue.
                    throw ex;
                }
                Log.Write(ex);
                BIMHelper.ShowMessage("执行审查动作时发生错误：" + ex.Message);
            }
        }

        private void SaveNextOnlineCheckInfo()
        {
            // Each step calls the next recursively, so every node adds call depth until the last
            // node raises SaveCompleted.
            if (m_LastTreeNodeUploadDwgFile) { return; }

            int index = m_allFileNodes.IndexOf(m_CurrentNode);
            if (index == m_allFileNodes.Count - 1)
            {
                if (SaveCompleted != null)
                {
                    SaveCompleted(this, EventArgs.Empty);
                }
            }
            else
            {
                m_CurrentNode = m_allFileNodes[index + 1];
                SaveOnlineCheckInfo();
            }
        }

        /// <summary>
        /// 获取所有级联的CAD图纸文件
        /// </summary>
        private void GetInclude(TreeNode treeNode, TreeNode fileNode)
        {
            // A given file node is the only node added, and the tree is not searched. Otherwise
            // children are searched depth-first: a node with a workflow file row is collected, and
            // its own children are not searched.
            if (treeNode != null)
            {
                if (fileNode == null)
                {
                    foreach (TreeNode chNode in treeNode.Nodes)
                    {
                        BIMDesignPanel.DesignNodeTag tag = chNode.Tag as BIMDesignPanel.DesignNodeTag;
                        if (tag != null && tag.WFFileDataRow != null)
                        {
                            m_allFileNodes.Add(chNode);
                        }
                        else
                        {
                            GetInclude(chNode, fileNode);
                        }
                    }
                }
                else
                {
                    m_allFileNodes.Add(fileNode);
                }
            }
        }
    }
}
