/*
 * Wraps a running CAD session behind an abstract session class whose methods open, query, edit,
 * zoom and print drawings by delegating to CadUtility, DwgHelper and BlockHelper. Most wrappers
 * catch the exception, log it, show its message and return a default value instead of rethrowing.
 * Create is the factory and returns a new AutoCADKit, which supplies the abstract Do commands. In
 * GetDwgProperty, ResolveLayout fills missing values from the catalog's extraction configuration
 * and ResolveLayoutText builds each layout's configure string; UpdateDwgProperty later parses
 * those strings to write edited values back. Print fills a Hashtable that DoAfterPrint reads after
 * plotting (FlowPrintSettings, print_types, currentnode, useScreenExtent) to upload results,
 * register process files and start workflow instances.
 */
using Autodesk.AutoCAD.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 建筑cad图类
    /// </summary>
    public abstract class BIMSession
    {
        /// <summary>
        /// 终止更新时抛出的异常信息
        /// </summary>
        internal const string ErrorCancelUpdate = "ErrorCancelUpdate";

        // SQL命令分隔符

        #region 常量

        const string COMMAND_SEPERATOR = "€#€$€#€$";
        private const string BIM_ASSEMBLY = "SYNEVAN.FenraDex.Kit.dll";
        /// <summary>
        /// BIM工具包命名空间
        /// </summary>
        private const string BIM_CLASSATIP = "SYNEVAN.FenraDex.Kit.AutoCADKit";

        #endregion 常量

        #region 字段

        /// <summary>
        /// Tree node the session was started from. Print treats a null node as a project-menu call
        /// and otherwise reads the node's DesignNodeTag. Print also stores the node in the print
        /// parameters under "currentnode", where DoAfterPrint looks up the task ids.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TreeNode currentNode;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int fileid;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int catalogid;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string menuid;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string bizGuid;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string formTitle;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isUpdateWfFile;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isAppendWfFile;

        /// <summary>
        /// Workflow task row set by callers. WfDataEntity reads its dataentity_id column, so that
        /// property needs this row to be non-null.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DataRow wfTaskRow;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<int> m_showfileids;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<int> m_ignoreFileids;

        public MethodInvoker Completed;


        #endregion 字段

        #region 属性

        public TreeNode CurrentNode
        {
            get { return currentNode; }
            set { currentNode = value; }
        }
        /// <summary>
        /// 文件ID
        /// </summary>
        public int FileID
        {
            get { return fileid; }
            set { fileid = value; }
        }
        /// <summary>
        /// 目录ID
        /// </summary>
        public int CatalogID
        {
            get { return catalogid; }
            set { catalogid = value; }
        }
        /// <summary>
        /// 当前菜单ID
        /// </summary>
        public string MenuID
        {
            get { return menuid; }
            set { menuid = value; }
        }
        /// <summary>
        /// 业务GUID
        /// </summary>
        public string BizGuid
        {
            get { return bizGuid; }
            set { bizGuid = value; }
        }
        /// <summary>
        /// 提交表单标题
        /// </summary>
        public string FormTitle
        {
            get { return formTitle; }
            set { formTitle = value; }
        }
        /// <summary>
        /// 是否更新流程文件列表
        /// </summary>
        public bool IsUpdateWfFile
        {
            get { return isUpdateWfFile; }
            set { isUpdateWfFile = value; }
        }
        /// <summary>
        /// 是否添加到流程文件列表
        /// </summary>
        public bool IsAppendWfFile
        {
            get { return isAppendWfFile; }
            set { isAppendWfFile = value; }
        }
        /// <summary>
        /// 流程任务行
        /// </summary>
        public DataRow WfTaskRow
        {
            get { return wfTaskRow; }
            set { wfTaskRow = value; }
        }
        /// <summary>
        /// 流程的数据实体ID
        /// </summary>
        public string WfDataEntity
        {
            get
            {
                // The column is returned as text, so a DBNull value gives an empty string rather
                // than null.
                return WfTaskRow["dataentity_id"].ToString();
            }
        }
        /// <summary>
        /// 显示的文件ID集合
        /// </summary>
        public List<int> show_fileids
        {
            get { return m_showfileids; }
            set { m_showfileids = value; }
        }
        /// <summary>
        /// 忽略的文件ID集合
        /// </summary>
        public List<int> ignore_fileids
        {
            get { return m_ignoreFileids; }
            set { m_ignoreFileids = value; }
        }

        #endregion 属性

        /// <summary>
        /// 是否为DWG文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsDwg(string fileName)
        {
            // The DwgHelper check alone decides what counts as a drawing. Most wrappers below call
            // this first and return their default (false, null, empty text or nothing) for any
            // other file type, without touching CAD.
            return CADExt.DwgHelper.IsDWGFile(fileName);
        }

        protected bool m_isDigitalPlot = false;
        public bool IsDigitalPlot
        {
            get { return m_isDigitalPlot; }
            set { m_isDigitalPlot = value; }
        }

        /// <summary>
        /// Caches hands out this same dictionary, so callers add and remove entries directly. The
        /// property has no setter, so the dictionary object itself is not replaced.
        /// </summary>
        protected Dictionary<string, object> caches = new Dictionary<string, object>();
        public Dictionary<string, object> Caches { get { return caches; } }

        /// <summary>
        /// 创建AUTOCAD会话
        /// </summary>
        /// <returns></returns>
        public static BIMSession Create()
        {
            // Every call builds a new AutoCADKit, so state set on one session (CurrentNode,
            // FileID, Caches) is not seen by a session created later. Print and UpdateDwgProperty
            // create such a fresh session only to read drawing properties.
            BIMSession session = new AutoCADKit();
            return session;
        }

        /// <summary>
        /// 判定指定文件的CAD文档是否已经打开
        /// </summary>
        /// <param name="dwgFilePath"></param>

        public virtual bool IsDocumentOpen(string dwgFilePath)
        {
            // Any exception from the CAD query is logged and shown, and the file is then reported
            // as not open. UpdateDwgProperty uses this result to decide whether to close the file
            // afterwards, so a failed check is treated like a file that was not open before.
            try
            {
                return CADExt.CadUtility.IsDocumentOpen(dwgFilePath);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 新建指定文件的CAD文档(使用模板文件)
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="dwtFilePath"></param>
        /// <returns></returns>
        public virtual bool NewDocument(string dwgFilePath, string dwtFilePath)
        {
            try
            {
                // Returns what CadUtility reports for creating the drawing from the template. If
                // that throws, the user sees the message and false is returned.
                return CADExt.CadUtility.NewDocument(dwgFilePath, dwtFilePath);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 打开指定文件的CAD文档
        /// </summary>
        /// <param name="dwgFilePath">文件名</param>
        /// <returns>成功返回true</returns>
        public virtual bool OpenDocument(string dwgFilePath)
        {
            // Delegates with readOnly set to false, so drawings open for editing.
            return OpenDocument(dwgFilePath, false);
        }

        /// <summary>
        /// 将文件切换至活动窗口
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public virtual void SwitchToThisWindow(string dwgFilePath)
        {
            try
            {
                CadUtility.SwitchToThisWindow();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 打开指定文件的CAD文档
        /// </summary>
        /// <param name="dwgFilePath">文件名</param>
        /// <param name="readOnly">是否只读打开</param>
        /// <returns>成功返回true</returns>
        public virtual bool OpenDocument(string dwgFilePath, bool readOnly)
        {
            bool result = false;

            // A missing file returns false before the extension is checked, so even a .bim path
            // must exist on disk.
            if (!File.Exists(dwgFilePath))
            {
                return result;
            }
            #region

            string ext = Path.GetExtension(dwgFilePath);
            // .bim files bypass CAD: a BIMOperator opens them and true is returned. Its exceptions
            // are not caught here and reach the caller.
            if (ext.Equals(".bim", StringComparison.OrdinalIgnoreCase))
            {
                BIMOperator op = new BIMOperator(dwgFilePath);
                op.Open();
                return true;
            }
            #endregion

            // For DWG files the CAD open result is returned. An exception is logged and shown, and
            // false is returned.
            if (CADExt.DwgHelper.IsDWGFile(dwgFilePath))
            {
                try
                {
                    result = CADExt.CadUtility.OpenDocument(dwgFilePath, readOnly);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(ex.Message);
                }
            }
            else
            {
                // Any other existing file is handed to the shell, which opens it with its
                // associated program. result stays false in that case even when the program
                // starts.
                Process.Start(dwgFilePath);
            }
            return result;
        }

        /// <summary>
        /// 向CAD发送命令
        /// </summary>
        /// <param name="cmd"></param>
        public virtual void SendCommand(string cmd)
        {
            try
            {
                // The command text goes to the CAD session as given. Failures are logged and
                // shown, and the caller gets no signal that sending failed.
                CADExt.CadUtility.SendCommand(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 获取cad的版本信息
        /// </summary>
        /// <returns></returns>
        public virtual string GetCADVersion(string dwgFilePath)
        {
            try
            {
                // On failure the user sees the message and null is returned, so callers must
                // handle a null version string.
                return CADExt.CadUtility.GetCadVersion();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 读取指定文件的图纸属性
        /// </summary>
        /// <param name="dwgFilePath">文件名</param>
        /// <returns>图纸属性数据集</returns>
        public virtual string GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, out DataSet dsDrawingInfo, out DataSet dsPropertys)
        {
            // Defaults: sign values are read, no space name is given and extraction rules are
            // applied.
            return GetDwgProperty(isGetFromOpenDwg, dwgFilePath, true, null, true, out dsDrawingInfo, out dsPropertys);
        }

        public virtual string GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, bool useExtractRule, out DataSet dsDrawingInfo, out DataSet dsPropertys)
        {
            // Same defaults as the shortest overload, except that the caller decides whether
            // extraction rules apply.
            return GetDwgProperty(isGetFromOpenDwg, dwgFilePath, true, null, useExtractRule, out dsDrawingInfo, out dsPropertys);
        }
        public virtual string GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, bool getSignValue, string spacename, bool useExtractRule, out DataSet dsDrawingInfo, out DataSet dsPropertys)
        {
            // Both outputs are cleared first, so a non-DWG path leaves them null. A non-DWG path
            // returns an empty string while an exception returns null, which lets callers tell the
            // two cases apart.
            dsDrawingInfo = null;
            dsPropertys = null;

            if (!IsDwg(dwgFilePath))
            {
                return string.Empty;
            }
            try
            {
                StringBuilder sb = new StringBuilder();
                dsDrawingInfo = null;
                dsPropertys = null;
                string value;

                // The project directory is passed only when the project tab is shown; otherwise
                // CadUtility gets null. The "getfromdwg" literal and the shared SignLayer are
                // passed unchanged on every call.
                string prjdir = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : null;
                CadUtility.GetDwgProperty(isGetFromOpenDwg, dwgFilePath, prjdir,
                    getSignValue, BIMHelper.SignLayer, spacename, "getfromdwg", useExtractRule,
                    out dsDrawingInfo, out dsPropertys);

                // Nothing is resolved unless CAD returned both data sets; otherwise the result is
                // an empty string.
                if (dsDrawingInfo != null && dsPropertys != null)
                {
                    // These columns must exist before the loop, because ResolveLayoutText writes
                    // configure onto drawing rows and copies fpath and fileid onto matching
                    // property rows. Adding a column whose name already exists throws, and the
                    // catch below turns that into a null result.
                    dsDrawingInfo.Tables[0].Columns.Add("configure", typeof(string));
                    dsPropertys.Tables[0].Columns.Add("fpath", typeof(string));
                    dsPropertys.Tables[0].Columns.Add("fileid", typeof(string));

                    foreach (DataRow row in dsDrawingInfo.Tables[0].Rows)
                    {
                        // ResolveLayout runs first because it may add mtext_content property rows
                        // from the catalog's extraction config. ResolveLayoutText then includes
                        // those rows in the configure string.
                        ResolveLayout(row, dsPropertys);

                        row["configure"] = value = ResolveLayoutText(row, dsPropertys);

                        // Configure strings are joined with commas. A row with an empty spacename
                        // contributes null, which appends nothing, so rows A, empty, C give
                        // "A,,C". A leading null row leaves no trace, because the comma is only
                        // added once the builder is non-empty.
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(value);
                    }
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Failures are logged and shown, and null is returned. The out data sets are not
                // reset here, so they keep whatever was assigned before the exception.
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }

        private static string ResolveLayoutText(DataRow row, DataSet dsPropertys)
        {
            StringBuilder sb = new StringBuilder();
            // Builds "spacename:<handle>;layout:<layout>" followed by one segment per matching
            // text property row of that layout. With handle 10, layout 20 and one row of value V
            // and string S, the result is "spacename:10;layout:20;mtext_content:V;mtext_string:S".
            string handle = row["handle"].ToString();
            // A row with no space name yields null, which GetDwgProperty stores as that row's
            // configure value.
            if (row["spacename"].ToString().Length == 0)
            {
                return null;
            }
            // The layout column must convert to a long. The number is then matched against the
            // property table's layout column as quoted text.
            long layoutHandle = Convert.ToInt64(row["layout"]);
            sb.Append(string.Format("spacename:{0};layout:{1}", handle, layoutHandle));

            DataRow[] rows2 = dsPropertys.Tables[0].Select(string.Format("layout = '{0}' AND (propertyname = 'mtext_content' OR propertyname='mtext' OR propertyname='prttable_title')", layoutHandle));
            // Each matched property row also receives the drawing row's fpath and fileid, so later
            // users of the property set know which file a row came from. The drawing row therefore
            // needs both columns.
            foreach (DataRow r0 in rows2)
            {
                r0["fpath"] = row["fpath"];
                r0["fileid"] = row["fileid"];

                // The header is written before this loop, so this is true for every property row
                // and each segment starts with a semicolon.
                bool isFirst = sb.Length > 0;

                if (isFirst)
                {
                    sb.Append(";");
                }
                sb.Append(string.Format("mtext_content:{0};mtext_string:{1}", r0["value"], r0["string"]));

                // Extra segments are appended only when the property table has a prttable_title or
                // mtext column with a value for this row. A fixed marker text follows the raw
                // value in each of these segments.
                if (r0.Table.Columns.Contains("prttable_title") && r0["prttable_title"].ToString() != string.Empty)
                {
                    sb.Append(string.Format(";prttable_title:{0};prttable_titlestring:{1}", (r0["prttable_title"]?.ToString() + "此为可编辑图签栏的值"), r0["prttable_titlestring"]));
                }

                if (r0.Table.Columns.Contains("mtext") && r0["mtext"].ToString() != string.Empty)
                {
                    sb.Append(string.Format(";mtext:{0};mtext_string:{1}", (r0["mtext"]?.ToString() + "此为模型片段的值"), r0["mtext_string"]));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Fills gaps in a layout's property rows from the extraction configuration of its template
        /// catalog. The config is a semicolon list of name:value pairs; each pair either adds a
        /// missing property row or fills one whose value is empty, keyed by the layout. Title text
        /// values filled this way are also copied onto the drawing row.
        /// </summary>
        private static void ResolveLayout(DataRow row, DataSet dsPropertys)
        {
            int templCatalogID = -1;
            int templFileID = -1;
            string fileExpression = null;

            var sKey = row["layout"].ToString();

            // Rows without a layout key are left untouched.
            if (string.IsNullOrEmpty(sKey))
            {
                return;
            }

            string sLayoutData = row["layoutdata"].ToString();

            string layoutName = row["yzcad_enginner_name"].ToString();

            // The layout key goes to BIMHelper to obtain the template file and catalog ids. Both
            // start at -1, and the catalog id chooses which extraction config is read.
            BIMHelper.GetCatalogAndFileID(sKey, ref templFileID, ref templCatalogID);

            string extractConfig = DataUtility.GetPropertyInfo(templCatalogID, ref fileExpression);

            // No config for that catalog means there are no defaults to apply.
            if (string.IsNullOrEmpty(extractConfig))
                return;

            string[] extractLines = extractConfig.Split(new char[] { ';' });
            string mtext = null, mtext2 = null;

            foreach (var extractLine in extractLines)
            {
                if (string.IsNullOrEmpty(extractLine))
                {
                    continue;
                }

                // Only entries with exactly one colon are used. "drawno:A-01" gives name drawno
                // and value A-01, while "a:b:c" or an entry without a colon is ignored, so config
                // values cannot contain a colon.
                string[] columns = extractLine.Split(new char[] { ':' });

                if (columns.Length == 2)
                {
                    // mtext and prttable_title entries are not defaulted from the config.
                    if (columns[0].Equals("mtext", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (columns[0].Equals("prttable_title", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    bool addNewRow = false;
                    DataRow value2 = null;

                    // Rows are looked up by property name and layout key. Only the first match is
                    // considered, so duplicate rows for one layout keep their own values.
                    DataRow[] values = dsPropertys.Tables[0].Select(
                        string.Format("propertyname='{0}' AND layout='{1}'",
                        (columns[0]), sKey));

                    // A missing property gets a new row, added to the table at once; its columns
                    // are filled below.
                    if (values.Length == 0)
                    {
                        addNewRow = true;
                        value2 = dsPropertys.Tables[0].NewRow();
                        dsPropertys.Tables[0].Rows.Add(value2);
                    }
                    else
                    {
                        value2 = values[0];

                        // An existing row is overwritten only when its value is empty, so values
                        // read from the drawing win over config defaults.
                        if (string.IsNullOrEmpty(value2["value"].ToString()))
                        {
                            addNewRow = true;
                        }
                    }

                    if (addNewRow)
                    {
                        value2["propertyname"] = columns[0];
                        value2["value"] = columns[1];
                        value2["layout"] = sKey;

                        // The two title text values are remembered only when this pass filled
                        // them, so the drawing row changes only for defaults, not for values
                        // already present.
                        if (columns[0].Equals("mtext_string", StringComparison.OrdinalIgnoreCase))
                        {
                            mtext2 = columns[1];
                        }
                        else if (columns[0].Equals("mtext_content", StringComparison.OrdinalIgnoreCase))
                        {
                            mtext = columns[1];
                        }
                    }
                }
            }

            // The drawing row is updated after the whole config is processed. A repeated name is
            // applied only once, because the first occurrence already filled the row and the later
            // one sees a non-empty value.
            if (!string.IsNullOrEmpty(mtext))
            {
                row["mtext_content"] = mtext;
            }

            if (!string.IsNullOrEmpty(mtext2))
            {
                row["mtext_string"] = mtext2;
            }
        }

        /// <summary>
        /// 获取dwg属性
        /// </summary>
        public string GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath)
        {
            DataSet dsDrawingInfo;
            DataSet dsPropertys;
            // Convenience overload that discards both data sets and returns only the joined
            // configure strings.
            return GetDwgProperty(isGetFromOpenDwg, dwgFilePath, out dsDrawingInfo, out dsPropertys);
        }

        /// <summary>
        /// 获取CAD文件的图层
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public virtual DataSet GetLayers(string dwgFilePath)
        {
            // Non-DWG paths give null without calling CAD. CAD failures also give null, after the
            // message is shown.
            if (!IsDwg(dwgFilePath))
            {
                return null;
            }
            try
            {
                return CADExt.CadUtility.GetLayers(dwgFilePath);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 取得当前打开的文件
        /// </summary>
        /// <returns></returns>
        public virtual string GetCurrentDwgPath()
        {
            try
            {
                // A null result means the CAD call failed; the message has already been shown.
                return CADExt.CadUtility.GetCurrentDwgPath();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 取消CAD命令操作
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public virtual void Cancel(string dwgFilePath)
        {
            // The path only gates the call: non-DWG files return without cancelling anything, and
            // for DWG files CadUtility cancels the current command.
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                CADExt.CadUtility.Cancel();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 关闭指定文件的CAD文档
        /// </summary>
        /// <param name="dwgFilePath">文件路径</param>
        public virtual void Close(string dwgFilePath)
        {
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                // Errors are logged and shown but not rethrown, so UpdateDwgProperty resets
                // closeFile even when closing failed.
                CADExt.CadUtility.Close(dwgFilePath);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 列出引用文件
        /// </summary>
        public virtual DataSet GetXrefReferences(string dwgFilePath, bool useRefsCache)
        {
            // Passes a file id of -1 and forwards the cache flag unchanged.
            return GetXrefReferences(-1, dwgFilePath, useRefsCache);
        }
        /// <summary>
        /// 列出引用文件
        /// </summary>
        public virtual DataSet GetXrefReferences(int fileid, string dwgFilePath, bool useRefsCache)
        {
            if (!IsDwg(dwgFilePath))
            {
                return null;
            }
            try
            {
                // Unlike GetDwgProperty, the project directory falls back to an empty string
                // rather than null when the project tab is hidden.
                string prjdir = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : "";
                DataSet dataSet = CADExt.CadUtility.GetXrefReferences(fileid, prjdir, dwgFilePath, useRefsCache);

                return dataSet;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取打印机名称
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public virtual string[] GetPrinterName(string dwgFilePath)
        {
            try
            {
                // Printer names come from the CAD session. null signals a failure that has already
                // been shown to the user.
                return CADExt.CadUtility.GetPrinterName();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取打印颜色设置
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public virtual string[] GetPrintStyle(string dwgFilePath)
        {
            try
            {
                // Plot style names come from the CAD session; null signals a reported failure.
                return CADExt.CadUtility.GetPrintStyle();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取图纸尺寸
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public virtual string[] GetPrintSize(string dwgFilePath, string printerName)
        {
            try
            {
                // Only the printer name reaches CAD, which lists the paper sizes for that printer.
                return CADExt.CadUtility.GetPrintSize(printerName);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 向CAD发送消息
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="msg"></param>
        public virtual void WriteMessage(string dwgFilePath, string msg)
        {
            try
            {
                // Text goes to the CAD session's message output; failures are logged and shown.
                CADExt.CadUtility.WriteMessage(msg);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 创建检查控制层
        /// </summary>
        /// <param name="dwgFileName">文件名</param>
        /// <param name="colorIndex">颜色索引</param>
        /// <param name="activeCurrLayer">将当前层设为创建的层</param>
        public virtual void CreateOnlineCheckLayer(string dwgFileName, List<string> layerNames, string colorName, bool activeCurrLayer, bool autoSave)
        {
            if (!IsDwg(dwgFileName))
            {
                return;
            }
            try
            {
                // Layer names, colour name and both flags go to CadUtility unchanged, including
                // autoSave.
                CADExt.CadUtility.CreateOnlineCheckLayer(dwgFileName, layerNames, colorName, activeCurrLayer, autoSave);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 选择点
        /// </summary>
        public virtual object SelectPoint(string dwgFileName)
        {
            try
            {
                // The picked point comes back as an untyped object. On failure the boxed value
                // false is returned instead, so callers should test the type before casting.
                return CADExt.CadUtility.SelectPoint(dwgFileName);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 选择封闭区域
        /// </summary>
        /// <param name="dwgFileName"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public virtual void SelectCornerPoint(string dwgFileName, out object startPoint, out object endPoint)
        {
            // Both corners are preset to null so they hold a defined value when the pick throws
            // and the exception is caught here.
            startPoint = null;
            endPoint = null;
            try
            {
                CADExt.CadUtility.SelectCornerPoint(dwgFileName, out startPoint, out endPoint);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        public void GetMinAndMaxPoint(double[] startPoint, double[] endPoint, out double[] minPoint, out double[] maxPoint)
        {
            // If either point is missing, both outputs are null.
            if (startPoint == null || endPoint == null)
            {
                minPoint = null;
                maxPoint = null;
                return;
            }
            // Only X and Y are read, so each array needs at least two elements.
            double startX = startPoint[0];
            double startY = startPoint[1];
            double endX = endPoint[0];
            double endY = endPoint[1];
            // Each axis is ordered separately: start (5, 2) and end (1, 8) give min (1, 2, 0) and
            // max (5, 8, 0). This turns any two opposite corners into lower-left and upper-right.
            double minX = startX < endX ? startX : endX;
            double minY = startY < endY ? startY : endY;
            double maxX = startX < endX ? endX : startX;
            double maxY = startY < endY ? endY : startY;
            // Z is 0 in both results, whatever the inputs carried.
            minPoint = new double[] { minX, minY, 0 };
            maxPoint = new double[] { maxX, maxY, 0 };
        }

        /// <summary>
        /// 根据范围显示图形
        /// </summary>
        /// <param name="lowerLeft">最小点</param>
        /// <param name="upperRight">最大点</param>
        /// <returns></returns>
        public virtual void ZoomWindow(string dwgFileName, double[] lowerLeft, double[] upperRight)
        {
            if (!IsDwg(dwgFileName))
            {
                return;
            }
            try
            {
                // Only the two corner arrays reach CAD. Print passes a layout's minpoint and
                // maxpoint here, and GetMinAndMaxPoint can order two arbitrary picked corners
                // first.
                CadUtility.ZoomWindow(lowerLeft, upperRight);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// 根据对象ID显示图形
        /// </summary>
        /// <param name="objectID">对象ID</param>
        /// <returns></returns>
        public virtual void ZoomObject(string dwgFileName, long objectID)
        {
            if (!IsDwg(dwgFileName))
            {
                return;
            }
            try
            {
                // The number is passed as an object id; ZoomHandle is the variant for entity
                // handles.
                CadUtility.ZoomObject(dwgFileName, objectID);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// 根据对象ID(Handle)显示图形
        /// </summary>
        /// <param name="objectID">对象ID</param>
        /// <returns></returns>
        public virtual void ZoomHandle(string dwgFileName, long handle)
        {
            if (!IsDwg(dwgFileName))
            {
                return;
            }
            try
            {
                // The same value sent to ZoomObject would be read as a different kind of id, so
                // callers must choose the method that matches the number they hold.
                CadUtility.ZoomHandle(dwgFileName, handle);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// 保存显示范围
        /// </summary>
        public virtual void SaveCurrentView(string dwgFileName)
        {
            if (!IsDwg(dwgFileName))
            {
                return;
            }
            try
            {
                // Delegates to CadUtility for this file path. RestoreCurrentView makes the
                // matching call on the same path.
                CadUtility.SaveCurrentView(dwgFileName);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 恢复显示范围
        /// </summary>
        public virtual void RestoreCurrentView(string dwgFileName)
        {
            if (!IsDwg(dwgFileName))
            {
                return;
            }
            try
            {
                CadUtility.RestoreCurrentView(dwgFileName);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 创建外部引用关系
        /// </summary>
        public virtual bool InsertExternalReference(string dwgFilePath, string refFilePath,
            double[] insertPoint, double scale, double rotation, bool overlay, DataSet layers)
        {
            if (!IsDwg(dwgFilePath))
            {
                return false;
            }
            try
            {
                // The project directory is empty text when the tab is hidden. Insertion point,
                // scale, rotation, overlay flag and layer set go through unchanged.
                string prjdir = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : "";
                return CadUtility.InsertXrefReference(dwgFilePath, refFilePath, prjdir,
                    insertPoint, scale, rotation, overlay, layers);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }

        public virtual bool InsertBlock(string dwgFilePath, string blockFilepath)
        {
            // Success means BlockHelper returned a non-null result. There is no try/catch here, so
            // its exceptions reach the caller.
            return BlockHelper.InsertBlock(dwgFilePath, blockFilepath, null, false) != null;
        }

        /// <summary>
        /// 插入块文档
        /// </summary>
        public virtual bool InsertBlocks(string dwgFilePath, string blockFile, string blockName,
            string layer, double scale, double rotate, DataSet propertys,
            List<double[]> insertPoints, List<string> drawingNames, bool continuousSelPointInsert,
            double block_width, double block_height, bool isReplaceBlocks
            )
        {
            if (!IsDwg(dwgFilePath))
            {
                return false;
            }
            try
            {
                // Component blocks are used only when the config value is exactly "true"; any
                // other value leaves them off.
                bool ComponentBlock = BIMConfig.GetBIMValue("useComponentBlock") == "true";

                // propertys is read before any check, so a null DataSet throws here; the catch
                // logs the exception and returns false.
                DataTable table = propertys.Tables["CadProperties"];

                // A missing CadProperties table is created with the two columns used below and
                // attached to the caller's DataSet, so the caller sees the added table afterwards.
                if (table == null)
                {
                    table = new DataTable("CadProperties");
                    table.Columns.Add("propertyname");
                    table.Columns.Add("value");

                    propertys.Tables.Add(table);
                }
                // Each call appends another yzcad_design row carrying the YZDesign config value,
                // so reusing one DataSet across calls adds one such row per call.
                DataRow newRow = table.NewRow();
                newRow["propertyname"] = "yzcad_design";
                newRow["value"] = BIMConfig.GetBIMValue("YZDesign");
                table.Rows.Add(newRow);
                // SignLayer and the component flag are added here; every other argument is
                // forwarded as received.
                return CadUtility.InsertBlocks(dwgFilePath, blockFile, blockName, layer,
                    scale, rotate, propertys, insertPoints, BIMHelper.SignLayer, ComponentBlock,
                    drawingNames, continuousSelPointInsert, block_width, block_height, isReplaceBlocks);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 更新并重载dwg参照
        /// </summary>
        public virtual bool UpdateAndReloadExternalReference(string dwgFilePath, DataSet dsRefs, bool autoSave, out string errorMessage)
        {
            // errorMessage starts null. A non-DWG path counts as success and returns true, while
            // an exception returns false with errorMessage holding whatever CadUtility set before
            // throwing.
            errorMessage = null;
            if (!IsDwg(dwgFilePath))
            {
                return true;
            }
            try
            {
                return CADExt.CadUtility.UpdateAndReloadXrefReference(dwgFilePath, dsRefs, autoSave, out errorMessage);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 更新参照
        /// </summary>
        public virtual void UpdateXrefPathsAfterExport(string dwgFilePath, string refFileDir, bool ismain)
        {
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                CADExt.CadUtility.UpdateXrefPathsAfterExport(dwgFilePath, refFileDir, true);
            }
            catch (Exception ex)
            {
                // Failures here are only logged; unlike most wrappers, no message is shown.
                Log.Write(ex);
            }
        }
        /// <summary>
        /// 获取矩形内部的图元
        /// </summary>
        /// <param name="minPoint"></param>
        /// <param name="maxPoint"></param>
        /// <returns></returns>
        public virtual void GetInsideEntity(string dwgFilePath, double[] startPoint, double[] endPoint, ref List<long> entityHandles)
        {
            // Layer names are collected into a local list that is then dropped, so callers of this
            // overload get entity handles only.
            List<string> layers = new List<string>();
            GetInsideEntity(dwgFilePath, startPoint, endPoint, ref entityHandles, ref layers);
        }

        /// <summary>
        /// 获取矩形内部的图元
        /// </summary>
        /// <param name="minPoint"></param>
        /// <param name="maxPoint"></param>
        /// <returns></returns>
        public virtual void GetInsideEntity(string dwgFilePath, double[] startPoint, double[] endPoint, ref List<long> entityHandles, ref List<string> entityLayers)
        {
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                // Both lists are passed by ref for CadUtility to fill. A non-DWG path or an
                // exception leaves them as the caller passed them, apart from any changes made
                // before the exception.
                CadUtility.GetInsideEntity(dwgFilePath, startPoint, endPoint, ref entityHandles, ref entityLayers);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 根据句柄删除图元
        /// </summary>
        /// <param name="containHandles"></param>
        /// <param name="autoSave"></param>
        /// <returns></returns>
        public virtual bool DeleteEntity(string dwgFilePath, List<long> containHandles, bool autoSave)
        {
            if (!IsDwg(dwgFilePath))
            {
                return false;
            }
            try
            {
                // A non-DWG path and an exception both give false, so false does not tell the
                // caller which of the two happened.
                return CadUtility.DeleteEntity(dwgFilePath, containHandles, autoSave);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据句柄删除图元
        /// </summary>
        /// <param name="containHandles"></param>
        /// <param name="autoSave"></param>
        /// <returns></returns>
        public virtual bool DeleteEntity2(string dwgFilePath, List<long> deleteHandles, bool ignoreXrefs, bool autoSave)
        {
            if (!IsDwg(dwgFilePath))
            {
                return false;
            }
            try
            {
                // Same contract as DeleteEntity, with the ignoreXrefs flag forwarded as well.
                return CadUtility.DeleteEntity2(dwgFilePath, deleteHandles, ignoreXrefs, autoSave);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据图层名称删除图元
        /// </summary>
        /// <returns></returns>
        public virtual bool DeleteLayers(string dwgFilePath, List<string> deleteLayers, bool autoSave)
        {
            if (!IsDwg(dwgFilePath))
            {
                return false;
            }
            try
            {
                // Layer names are forwarded as given. false covers both non-DWG paths and
                // failures.
                return CadUtility.DeleteLayers(dwgFilePath, deleteLayers, autoSave);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 取出块
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="spaceName"></param>
        /// <param name="saveFileName"></param>
        /// <returns></returns>

        public virtual void SplitBlock(string dwgFilePath, long objectId, string spaceName, string saveFileName, bool addChildPath, DataRow dwgRow)
        {
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                // Both sign layers from BIMHelper are added to the call; dwgRow and addChildPath
                // are forwarded unchanged.
                CadUtility.SplitBlock(dwgFilePath, objectId, spaceName, saveFileName, addChildPath, BIMHelper.SignLayer, BIMHelper.PrintSignLayer, dwgRow);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 选择一个块
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="blockName"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public virtual void SelectBlockInfo(string dwgFilePath, out string blockName, out object startPoint, out object endPoint)
        {
            blockName = null;
            startPoint = null;
            endPoint = null;
            try
            {
                // The outputs are preset to null for the same reason as in SelectCornerPoint.
                CadUtility.SelectBlockInfo(dwgFilePath, out blockName, out startPoint, out endPoint);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        public virtual bool CreateDwgDirectory(string dwgFilePath, DataSet dirDef, DataSet dirPropertyDef,
    DataSet dirPageList, DataSet dirDataList, DataSet fieldDefs, string dirPageName, double defaultScale)
        {
            if (!IsDwg(dwgFilePath))
            {
                return false;
            }
            try
            {
                // SignLayer is inserted between the field definitions and the page name; the five
                // DataSets are forwarded unchanged.
                return CadUtility.CreateDwgDirectory(dwgFilePath, dirDef, dirPropertyDef, dirPageList, dirDataList, fieldDefs, BIMHelper.SignLayer, dirPageName, defaultScale);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 激活布局
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="name"></param>
        /// <returns></returns>

        public virtual void SetCurrentSpace(string dwgFilePath, string name)
        {
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                // name is forwarded as the space to make current; errors are logged and shown.
                CadUtility.SetCurrentSpace(dwgFilePath, name);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }

        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="isBarCode"></param>
        /// <param name="unplotlayer"></param>
        /// <param name="showPrintForm"></param>
        /// <param name="printParams"></param>
        public virtual void Print(int fileid, int catalogid, string dwgFilePath,
            bool isBarCode, string unplotlayer, bool showPrintForm, ref Hashtable printParams,
            string print_title)
        {
            // Defaults: extent off, output to file, no target folder, handle -1 so the first
            // layout row is printed, and no seal ids.
            Print(fileid, catalogid, dwgFilePath, isBarCode, unplotlayer, showPrintForm, false,
                true, null, -1, null, ref printParams, print_title);
        }
        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="isBarCode"></param>
        /// <param name="unplotlayer"></param>
        /// <param name="showPrintForm"></param>
        /// <param name="printParams"></param>
        public virtual void Print(int fileid, int catalogid, string dwgFilePath,
            bool isBarCode, string unplotlayer, bool showPrintForm, bool extent,
            bool toFile, string toDirPath, long handle, string[] sealids, ref Hashtable printParams,
            string print_title)
        {
            // A second print dialog is refused while one is already open and the DWG print dialog
            // setting is on. The user sees the existing-dialog message and nothing else happens.
            if (showPrintForm && BIMHelper.ShowDwgPrintDialog && BIMHelper.ExistPrintingForm)
            {
                BIMHelper.ShowMessage(BIMHelper.ExistPrintingMsg);
                return;
            }
            #region
            bool isProjectMenu = true;
            // With no current node the call counts as a project-menu print; otherwise it counts as
            // one only when the node's DesignNodeTag carries a file row.
            if (CurrentNode != null)
            {
                BIMDesignPanel.DesignNodeTag tag = CurrentNode.Tag as BIMDesignPanel.DesignNodeTag;
                isProjectMenu = tag.FileDataRow != null;
            }

            // A project-menu print needs a drawing path; without one the method returns silently.
            if (isProjectMenu)
            {
                if (string.IsNullOrEmpty(dwgFilePath))
                {
                    return;
                }
            }
            else
            {
                // Outside the project menu the local file id and path are cleared. The parameters
                // sent to CAD then carry -1 and null, and no drawing is opened or zoomed.
                fileid = -1;
                dwgFilePath = null;
            }

            DataSet dsDwgInfo = null, dsDwgProperty = null, dsDwgPrintInfo = null;

            string workflow_guid = null;

            // A null table is replaced by a new one. printParams is passed by ref, so the caller
            // receives it and can later pass it to DoAfterPrint.
            if (printParams == null)
            {
                printParams = new Hashtable();
            }
            if (showPrintForm)
            {
                DataSet print_type = DataUtility.GetPrintType();

                // Flow print settings already in the table are reused. Only when they are absent
                // are they fetched for the current navigation guid, and that fetch may also set
                // workflow_guid.
                DataSet canPrintSetting = printParams["FlowPrintSettings"] as DataSet;

                if (canPrintSetting == null)
                {
                    //获取图纸打印设置
                    canPrintSetting = DataUtility.GetToSketchPrintSetFlow(ProjectMenu.CurrentNavGuid, ref workflow_guid);
                }

                // When the settings have a print_type column and at least one row, the first row's
                // print type chooses the default unplot layer, replacing the unplotlayer argument.
                if (canPrintSetting.Tables.Count > 0 && canPrintSetting.Tables[0].Columns.Contains("print_type"))
                {
                    if (canPrintSetting.Tables[0].Rows.Count > 0)
                    {
                        string pt = canPrintSetting.Tables[0].Rows[0]["print_type"].ToString();
                        unplotlayer = BIMHelper.GetDefaultUnplotlayer(print_type, pt);
                    }
                }

                // Both data sets are stored so DoAfterPrint can read them back; DoAfterPrint later
                // adds columns to print_types.
                printParams["FlowPrintSettings"] = canPrintSetting;
                printParams["print_types"] = print_type;
            }
            if (isProjectMenu)
            {
                // Drawing data is collected here unless the form is shown with the DWG print
                // dialog enabled. In that case dsDwgInfo stays null, and neither the zoom nor the
                // plot file name below happens.
                if (!showPrintForm || (showPrintForm && !BIMHelper.ShowDwgPrintDialog))
                {
                    BIMSession session = BIMSession.Create();

                    // With the form shown, the current space name is passed; for direct printing
                    // no space name is given.
                    string spaceName = showPrintForm ? DwgHelper.GetCurrentSpaceName() : null;
                    CADExt.CadUtility.OpenDocument(dwgFilePath);
                    // The document is opened first, and properties are then read from the open
                    // drawing with sign values and extraction rules on.
                    session.GetDwgProperty(true, dwgFilePath, true, spaceName, true, out dsDwgInfo, out dsDwgProperty);

                    if (showPrintForm)
                    {
                        // The form path gets an empty copy with the property schema, so
                        // propertyValues in the print parameters has columns but no rows.
                        dsDwgPrintInfo = dsDwgProperty.Clone();
                    }
                    else
                    {
                        string signDwgInfo = null;

                        //添加防伪标识
                        string dwgpath = GetHashtableString(printParams, "print_type");
                        // The print_type entry of the parameter table (empty text when absent)
                        // decides whether the sign is of the PDF kind.
                        bool isPdfType = BIMHelper.CheckIsPdfSignType(dwgpath);

                        dsDwgPrintInfo = BIMHelper.GetSignAndBarCodeFiles(isPdfType, isBarCode, fileid, catalogid, unplotlayer,
                            dsDwgInfo, dsDwgProperty, sealids, null, out signDwgInfo, out workflow_guid);

                        // Here workflow_guid is an out value of the sign lookup. A non-empty value
                        // is shown as a message and stops printing.
                        if (!string.IsNullOrEmpty(workflow_guid))
                        {
                            BIMHelper.ShowMessage(workflow_guid);
                            return;
                        }
                    }
                    //设定默认打印区域
                    if ((dsDwgInfo.Tables[0].Rows.Count == 0))
                    {
                        // A drawing with no layout or model space rows cannot be printed; the user
                        // is told and nothing is sent to CAD.
                        BIMHelper.ShowMessage("该文档中没有布局或模型空间，故不能打印！");
                        return;
                    }

                    DataRow row = null;

                    // A positive handle picks one viewport or layout row out of the drawing info.
                    // Property rows from any other layout are then dropped, so only that layout's
                    // values reach DoBeforePrint and the plot parameters. If no drawing-info row
                    // matches the handle, nothing is printed.
                    if (handle > 0)
                    {
                        DataRow[] rows = dsDwgInfo.Tables[0].Select(
                            string.Format("handle={0}", handle));

                        // 存在视口对象时，改用现有的视口对象
                        if (rows.Length > 0)
                        {
                            row = rows[0];

                            // 删除不属于该句柄的行
                            List<DataRow> dropRows = new List<DataRow>();

                            // Rows are only collected in these loops and deleted afterwards, so no
                            // table changes while it is being enumerated. AcceptChanges then
                            // removes the deleted rows from the tables.
                            foreach (DataRow dr2 in dsDwgProperty.Tables[0].Rows)
                            {
                                if (Convert.ToInt64(dr2["layout"]) != handle)
                                {
                                    dropRows.Add(dr2);
                                }
                            }
                            if (dsDwgPrintInfo != null)
                            {
                                foreach (DataRow dr4 in dsDwgPrintInfo.Tables[0].Rows)
                                {
                                    if (Convert.ToInt64(dr4["layout"]) != handle)
                                    {
                                        dropRows.Add(dr4);
                                    }
                                }
                            }
                            foreach (DataRow dr in dropRows)
                            {
                                dr.Delete();
                            }

                            dsDwgProperty.AcceptChanges();

                            if (dsDwgPrintInfo != null)
                            {
                                dsDwgPrintInfo.AcceptChanges();
                            }
                        }
                    }
                    else
                    {
                        // Without a positive handle, the first drawing-info row is used and its
                        // handle replaces the parameter, so vp_handle below names the layout
                        // actually printed.
                        row = dsDwgInfo.Tables[0].Rows[0];
                        handle = Convert.ToInt64(row["handle"]);
                    }

                    if (row == null)
                    {
                        return;
                    }

                    // minpoint and maxpoint are read as double arrays; a column holding any other
                    // type gives null through the as cast.
                    double[] startPoint = row["minpoint"] as double[];
                    double[] endPoint = row["maxpoint"] as double[];

                    // Sign or barcode stamping runs before printing only for direct printing, and
                    // only when a barcode is wanted or an unplot layer is set.
                    if (!showPrintForm && (isBarCode || !string.IsNullOrEmpty(unplotlayer)))
                    {
                        DoBeforePrint(dwgFilePath, dsDwgPrintInfo, dsDwgInfo);
                    }

                    // The view is zoomed to the chosen layout's extent before CAD prints.
                    ZoomWindow(dwgFilePath, startPoint, endPoint);
                }
            }
            try
            {
                // DoAfterPrint later reads several of these keys, including currentnode,
                // useScreenExtent and useScreenExtent_print. prj_dir carries the current
                // navigation guid.
                printParams["print_title"] = print_title;

                printParams["fileid"] = fileid;
                printParams["catalogid"] = catalogid;
                printParams["propertyValues"] = dsDwgPrintInfo;
                printParams["SignLayer"] = BIMHelper.SignLayer;
                printParams["PrintSignLayer"] = BIMHelper.PrintSignLayer;
                printParams["prj_dir"] = ProjectMenu.CurrentNavGuid; //目录ID

                // useScreenExtent is set to true on every call; the extent argument only controls
                // useScreenExtent_print.
                printParams["useScreenExtent"] = true;
                printParams["useScreenExtent_print"] = extent;

                printParams["toFile"] = toFile;
                printParams["toDirPath"] = toDirPath;
                printParams["currentnode"] = CurrentNode;

                // The plot name and vp_handle are set only when drawing info was read.
                // CreatePLTFileName gets the first row's project id, drawing number and design
                // subject columns.
                if (isProjectMenu && dsDwgInfo != null)
                {
                    //新建出图记录
                    string prj_id = dsDwgInfo.Tables[0].Rows[0]["proj_id"].ToString();
                    string drawingnumber = dsDwgInfo.Tables[0].Rows[0]["drawingnumber"].ToString();
                    string designsubjonhtml = dsDwgInfo.Tables[0].Rows[0]["designsubjonhtml"].ToString();
                    string designsubj = dsDwgInfo.Tables[0].Rows[0]["designsubj"].ToString();
                    string pltFileName = BIMHelper.CreatePLTFileName(dsDwgProperty, drawingnumber, designsubjonhtml, designsubj, prj_id);
                    // If no name can be built, the drawing file name is followed by the current
                    // time, formatted yyyyMMddhhmmss, inside full-width brackets. hh is the hour
                    // on a 12-hour clock, so a morning and an evening print can give the same
                    // digits.
                    if (string.IsNullOrEmpty(pltFileName))
                    {
                        pltFileName = string.Format("{0}（{1}）",
                            Path.GetFileName(dwgFilePath), DateTime.Now.ToString("yyyyMMddhhmmss"));
                    }
                    printParams["vp_handle"] = handle;
                    printParams["pltFileName"] = pltFileName;
                }

                // The project directory is null when the tab is hidden, as in GetDwgProperty.
                string prjdir = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : null;
                CadUtility.Print(dwgFilePath, prjdir, showPrintForm, ref printParams, unplotlayer, print_title);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
            #endregion
        }

        public virtual void DoBeforePrint(string dwgFilePath, DataSet propertyValues, DataSet dsDrawingInfo)
        {
            // A null data set, a first table without rows or a non-DWG path skips the call. Only
            // PrintSignLayer is added to the forwarded arguments.
            if (propertyValues == null) return;

            if (propertyValues.Tables[0].Rows.Count == 0)
            {
                return;
            }
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                CadUtility.DoBeforePrint(dwgFilePath, BIMHelper.PrintSignLayer, propertyValues, dsDrawingInfo);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        private string GetHashtableString(Hashtable printParams, string key)
        {
            // A null table gives null, but a missing key or a null value gives an empty string, so
            // comparisons with "true" or IsNullOrEmpty treat both alike.
            if (printParams == null)
            {
                return null;
            }

            object value = printParams.ContainsKey(key) ? printParams[key] : null;

            return value == null ? string.Empty : value.ToString();
        }

        private object GetHashtableValue(Hashtable printParams, string key)
        {
            // Returns the raw stored object or null; used where the value, such as a DataRow, must
            // keep its type.
            if (printParams == null)
            {
                return null;
            }

            return printParams.ContainsKey(key) ? printParams[key] : null;
        }

        public virtual void DoAfterPrint(Hashtable printParams)
        {
            if (printParams == null)
            {
                return;
            }

            // issign chooses the branch: false or missing only reports errormsg, while true runs
            // the post-print processing.
            bool ret = printParams.ContainsKey("issign") ? Convert.ToBoolean(printParams["issign"]) : false;

            if (!ret)
            {
                // errormsg is shown only when it is not empty, so a failed print without a message
                // ends silently.
                string emsg = printParams.ContainsKey("errormsg") ? printParams["errormsg"].ToString() : null;

                if (!string.IsNullOrEmpty(emsg))
                {
                    BIMHelper.ShowMessage("图纸打印出错：" + emsg);
                }
            }
            else
            {
                string workflow_id = null;
                string prj_id = null;

                string catalog_xml = null, dept_union = null, drawing_type = null;
                int catalogid = -1;
                string errorMessage = null;
                string md5str, print_datetime;

                BIMDesignPanel pc = BIMDesignPanel.Instance;
                // Values are read with GetHashtableString, so absent keys read as empty text.
                // reload_workflow and create_result_catalog are on only for the exact text "true".
                string fileName = GetHashtableString(printParams, "dwg_file");
                bool reloadWorkflowList = GetHashtableString(printParams, "reload_workflow") == "true";
                bool createResultCatalog = GetHashtableString(printParams, "create_result_catalog") == "true";
                DataRow taskRow = GetHashtableValue(printParams, "task_row") as DataRow;

                BIMFile file = new BIMFile(fileName);
                string signTemplId = GetHashtableString(printParams, "print_type");

                // sign_dwg_file must be present. The copy lets rows be added below without
                // changing the DataSet held in printParams.
                DataSet dsPdfSignFiles = (printParams["sign_dwg_file"] as DataSet).Copy();

                bool isCreatePdfSignFile = BIMConfig.GetBIMValue("is_create_pdf_signfile") == "true";
                // DWG sign rows are first collected by file_id, so only the last row per file
                // remains. New rows are added after that loop, because adding rows while
                // enumerating the table would throw.
                if (isCreatePdfSignFile)
                {
                    Dictionary<int, DataRow> signs = new Dictionary<int, DataRow>();
                    foreach (DataRow dr in dsPdfSignFiles.Tables[0].Rows)
                    {
                        string file_name = dr["file_name"].ToString();
                        if (BIMHelper.IsDWGFile(file_name))
                        {
                            signs[Convert.ToInt32(dr["file_id"])] = dr;
                        }
                    }

                    foreach (KeyValuePair<int, DataRow> kp in signs)
                    {
                        string dwg_fullpath = kp.Value["file_path"].ToString();

                        // Each file inside a check area gets an extra row marked file_ischeck. It
                        // copies creator and department text, uses department ids 0 and catalog
                        // -1, and points both path columns at the local DWG.
                        if (pc.IsCheckAreaFile(dwg_fullpath))
                        {
                            DataRow newdr = kp.Value.Table.NewRow();
                            FileInfo fi = new FileInfo(dwg_fullpath);
                            newdr["file_ischeck"] = true;
                            newdr["file_creator"] = kp.Value["file_creator"];
                            newdr["file_file_path"] = dwg_fullpath;
                            newdr["file_dept_union"] = kp.Value["file_dept_union"];
                            newdr["file_dept_text"] = kp.Value["file_dept_text"];
                            newdr["file_rootdepartmentid"] = 0;
                            newdr["file_departmentid"] = 0;
                            newdr["file_catalogid"] = -1;
                            newdr["file_ftp_file_path"] = dwg_fullpath;
                            kp.Value.Table.Rows.Add(newdr);
                        }
                    }
                }

                // A missing is_flow entry reads as null, which Convert.ToBoolean turns into false.
                bool is_flow = Convert.ToBoolean(printParams["is_flow"]);
                DataRow row = printParams.ContainsKey("wfTaskRow") ? printParams["wfTaskRow"] as DataRow : null;

                bool is_not_flow_sign_design = printParams.ContainsKey("is_not_flow_sign_design") ?
                    Convert.ToBoolean(printParams["is_not_flow_sign_design"]) : false;

                // Post-print registration runs only for flow printing or the non-flow sign-design
                // case; otherwise only the optional check-area rows above were built.
                if ((is_flow || is_not_flow_sign_design))
                {
                    int count = dsPdfSignFiles.Tables[0].Rows.Count;

                    bool isPdfSignType = BIMHelper.CheckIsPdfSignType(GetHashtableString(printParams, "print_type"));

                    // With no sign rows, processing still continues when BIMHelper reports a PDF
                    // sign type; that path only creates data entities.
                    if (count > 0 || (count == 0 && BIMHelper.IsPdfSignType))
                    {
                        DataSet print_type = printParams["print_types"] as DataSet;

                        DataSet dretailsigndocboth = printParams["dretailsigndoc"] as DataSet;

                        // print_types gains use_field and selected columns here. The same DataSet
                        // is later passed to CreateDataEntity and ResolveLayoutText.
                        print_type.Tables[0].Columns.Add("use_field", typeof(string));
                        print_type.Tables[0].Columns.Add("selected", typeof(string));

                        md5str = GetHashtableString(printParams, "md5code");
                        print_datetime = GetHashtableString(printParams, "print_datetime");
                        string task_guid = GetHashtableString(printParams, "task_guid");
                        string print_date = GetHashtableString(printParams, "print_date");
                        // Without task_guid, the department union comes from the first flow
                        // setting row. The workflow id comes from its flow_guid column or, failing
                        // that, from DataService by that union. With a task_guid, both come
                        // straight from the parameter table.
                        if (string.IsNullOrEmpty(task_guid))
                        {
                            DataSet ds = printParams["FlowPrintSettings"] as DataSet;
                            dept_union = ds.Tables[0].Rows[0]["union"].ToString();
                            if (ds.Tables[0].Columns.Contains("flow_guid"))
                            {
                                workflow_id = ds.Tables[0].Rows[0]["flow_guid"].ToString();
                            }
                            if (string.IsNullOrEmpty(workflow_id) && !string.IsNullOrEmpty(dept_union))
                            {
                                workflow_id = DataService.GetWorkFlowID(dept_union);
                            }
                        }
                        else
                        {
                            dept_union = GetHashtableString(printParams, "cat_union");
                            workflow_id = GetHashtableString(printParams, "dir_union");
                        }

                        string print_datetime_str = DateTime.Now.ToString();

                        DataTable table_workFlowPrintSetting = DataUtility.CreateReplaceDwgRemark();

                        bool useFileScreenExtent = Convert.ToBoolean(printParams["useScreenExtent"]);
                        bool useFileScreenExtent_print = Convert.ToBoolean(printParams["useScreenExtent_print"]);

                        string dwgpath = printParams["print_type"].ToString();
                        string SignTemplateName = GetHashtableValue(printParams, "SignTemplateName") == null ?
                            null : GetHashtableValue(printParams, "SignTemplateName").ToString();
                        int isSignOnDwg = Convert.ToBoolean(printParams["isSignOnDwg"]) ? 1 : 0;

                        // isSplitDrawingInfo starts from the config but lives outside the loop.
                        // Once a row takes the plot-file branch, it is switched off for all later
                        // rows.
                        bool isSplitDrawingInfo = BIMConfig.GetBIMValue("isSplitDrawingInfo") == "true";
                        Dictionary<string, string> dataEntityPair = new Dictionary<string, string>();

                        string useDefaultTool = GetHashtableString(printParams, "useDefaultTool");
                        string pickPointTool = GetHashtableString(printParams, "pickPointTool");
                        string pageRange = GetHashtableString(printParams, "pageRange");
                        string printRange = GetHashtableString(printParams, "printRange");

                        string[] sealids = printParams.ContainsKey("sealids") ? printParams["sealids"] as string[] : null;

                        // The project id comes from the project panel when one exists, otherwise
                        // from the web service. A task row's dataentity_id overrides it below.
                        prj_id = BIMProjectPanel.Instance == null ? WebService.s_Proj_id : BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                        string prj_local_dir = BIMProjectPanel.Instance == null ? null : BIMDesignPanel.Instance.LocalProjectDirectoryPath;
                        file.proj_id = prj_id;

                        int wf_process_id = 0;
                        int wf_process_actinst_id = 0;
                        // Process and activity ids start at 0 and are taken from the current
                        // node's task when there is a node. The process id is then replaced by the
                        // task row's urgency column when that column is non-empty.
                        TreeNode curNode = printParams["currentnode"] as TreeNode;
                        if (curNode != null)
                        {
                            BIMHelper.GetTaskId(curNode, out wf_process_id, out wf_process_actinst_id);
                        }
                        if (taskRow != null)
                        {
                            prj_id = taskRow["dataentity_id"].ToString();
                            if (taskRow["urgency"].ToString().Length > 0)
                            {
                                wf_process_id = Convert.ToInt32(taskRow["urgency"]);
                            }
                        }
                        // prjid is added only when known; reloadworkflowlist is added as 1 only
                        // when the caller asked for a workflow list reload.
                        GlobalParams globalParam = new GlobalParams();
                        if (!string.IsNullOrEmpty(prj_id))
                        {
                            globalParam.Add("prjid", prj_id);
                        }
                        if (reloadWorkflowList)
                        {
                            globalParam.Add("reloadworkflowlist", 1, true);
                        }
                        // With no sign rows, one data entity is created per distinct name in the
                        // md5code list. "A,B,A" creates entities for A and B, and the second A
                        // reuses the cached id.
                        if (count == 0)
                        {
                            foreach (string GroupDetail_group_name in md5str.Split(','))
                            {
                                //创建选项卡数据
                                string dataentity_id = null;
                                if (dataEntityPair.ContainsKey(GroupDetail_group_name))
                                {
                                    dataentity_id = dataEntityPair[GroupDetail_group_name];
                                }
                                else
                                {
                                    dataentity_id = BIMHelper.CreateDataEntity(dept_union, GroupDetail_group_name, wf_process_id, wf_process_actinst_id, useDefaultTool, print_date, sealids, print_type, pickPointTool, pageRange, printRange, globalParam);
                                    dataEntityPair[GroupDetail_group_name] = dataentity_id;
                                }
                            }
                        }
                        else if (count > 0)
                        {
                            // catas caches catalog rows by id for this loop, so a catalog shared
                            // by many files is fetched once.
                            Dictionary<int, DataRow> catas = new Dictionary<int, DataRow>();

                            using (Progress progress = new Progress(count, "正在执行图纸打印后事件..."))
                            {
                                // all_pdfSignFiles gathers sign tables per file id; they are
                                // submitted together after the loop.
                                Dictionary<int, DataTable> all_pdfSignFiles = new Dictionary<int, DataTable>();

                                #region foreach
                                foreach (DataRow dr in dsPdfSignFiles.Tables[0].Rows)
                                {
                                    progress.Next();

                                    int pdf_signFileID = -1;
                                    string file_ids = null;
                                    string pltAffixID = null;

                                    bool is_pdfsignfile = Convert.ToBoolean(dr["file_ispdfsignfile"]);
                                    // Rows not flagged as PDF sign files are skipped after
                                    // advancing the progress.
                                    if (!is_pdfsignfile)
                                    {
                                        continue;
                                    }
                                    string barCode = null;
                                    // The barcode is looked up in dretailsigndoc by file id only
                                    // when useScreenExtent is set (Print sets it to true); no
                                    // match leaves it null.
                                    if (useFileScreenExtent)
                                    {
                                        DataRow[] drs = dretailsigndocboth.Tables[0].Select(
                                            string.Format("yzview_file_id = {0}", dr["file_id"]));
                                        barCode = drs.Length > 0 ? drs[0]["cad_barcode"].ToString() : null;
                                    }
                                    string pdfAffixID = null;
                                    string pdfFileName = null;
                                    string zipAffixID = null;

                                    // The sign-file row and the print_types set go through
                                    // ResolveLayoutText, so both need its columns; an empty
                                    // spacename gives a null configure value.
                                    string configure = ResolveLayoutText(dr, print_type);

                                    string file_name = dr["file_name"].ToString();

                                    string plot_file_path = dr["file_path"].ToString();

                                    // A DBNull archive flag counts as 1.
                                    int file_IsFileToArch = dr["file_IsFileToArch"] == DBNull.Value ? 1 : Convert.ToInt32(dr["file_IsFileToArch"]);

                                    string file_path = dr["file_file_path"].ToString();

                                    string file_IsNotFileToArchReason = dr["file_IsNotFileToArchReason"].ToString();

                                    string file_IsFileToArchConfig = dr["file_IsFileToArchConfig"].ToString();
                                    string file_IsNotFileToArchReasonConfig = dr["file_IsNotFileToArchReasonConfig"].ToString();

                                    string file_md5code = dr.Table.Columns.Contains("file_md5code") ? dr["file_md5code"].ToString() : null;

                                    string ftp_path = dr["file_ftp_file_path"].ToString();

                                    int fileID = Convert.ToInt32(dr["file_id"]);

                                    int file_rootdepartmentid = Convert.ToInt32(dr["file_rootdepartmentid"]);

                                    int catalog_id = Convert.ToInt32(dr["catalog_id"]);

                                    int template_id = Convert.ToInt32(dr["signtempl_id"]);

                                    string file_cat_union = dr["file_cat_union"].ToString();

                                    string file_dept_union = dr["file_dept_union"].ToString();

                                    // logFieldResult is true when the local file path equals the
                                    // FTP path, ignoring case. The file is registered on the
                                    // server below only when the two differ.
                                    bool logFieldResult = file_path.Equals(ftp_path, StringComparison.OrdinalIgnoreCase);

                                    Dictionary<string, object> dic_others = new Dictionary<string, object>();
                                    // dic_others carries the root file's id, name, FTP path, root
                                    // department and the catalog and department unions into
                                    // AddWfProcessFiles.
                                    dic_others["file_id"] = fileID;
                                    dic_others["root_file_name"] = Path.GetFileName(ftp_path);
                                    dic_others["root_file_path"] = BIMHelper.GetFtpPath(ftp_path);
                                    dic_others["root_file_depid"] = file_rootdepartmentid;
                                    dic_others["file_cata_sign"] = file_cat_union;
                                    dic_others["file_dept_sign"] = file_dept_union;

                                    string dwg_fullpath = null;
                                    DataRow catalogRow = null;
                                    int ftpid = 1;
                                    string savedir = null;
                                    // Catalog-dependent values are resolved only for
                                    // current-project files; otherwise savedir stays null and
                                    // ftpid keeps 1.
                                    if (BIMHelper.IsCurrProjectFile)
                                    {
                                        dwg_fullpath = BIMHelper.GetFtpPath(ftp_path);

                                        // If the FTP path cannot be mapped but the file id is
                                        // positive, the full path is read from the database.
                                        if (string.IsNullOrEmpty(dwg_fullpath) && fileID > 0)
                                        {
                                            dwg_fullpath = DataUtility.GetFileFullPath(fileID);
                                        }

                                        if (catalog_id > 0)
                                        {
                                            if (!catas.TryGetValue(catalog_id, out catalogRow))
                                            {
                                                catalogRow = DataUtility.GetCatalogRow(catalog_id);
                                            }
                                            catas[catalog_id] = catalogRow;

                                            // cat_path, with surrounding backslashes trimmed,
                                            // becomes the save directory; a null cat_path leaves
                                            // it null.
                                            savedir = catalogRow["cat_path"]?.ToString()?.Trim('\\');

                                            ftpid = Convert.ToInt32(catalogRow["cat_ftp_id"]);
                                        }
                                    }

                                    // catalog_xml is set by the first row that yields a save
                                    // directory, and later rows do not change it. When
                                    // useScreenExtent_print is set, a non-empty buildname entry is
                                    // appended as a subfolder.
                                    if (string.IsNullOrEmpty(catalog_xml) && !string.IsNullOrEmpty(savedir))
                                    {
                                        catalog_xml = savedir;

                                        if (useFileScreenExtent_print)
                                        {
                                            string rel_xml_path = GetHashtableString(printParams, "buildname");

                                            if (!string.IsNullOrEmpty(rel_xml_path))
                                            {
                                                catalog_xml = Path.Combine(catalog_xml, rel_xml_path);
                                            }
                                        }
                                    }

                                    string old_machine_dwg_dir = null;

                                    // For a tree node that is not a file node, the DWG's folder
                                    // relative to the node's FTP path is kept. With DWG path
                                    // P\A\B\x.dwg and node path P\A, the relative part is B\x.dwg
                                    // and the directory is B. The DWG path must begin with the
                                    // node path.
                                    if (curNode != null && !string.IsNullOrEmpty(dwg_fullpath) && !BIMDesignPanel.CheckIsFileNode(curNode))
                                    {
                                        string dwg_path2 = dwg_fullpath;
                                        string save_path2 = BIMDesignPanel.Instance.GetFtpPath(curNode);

                                        string rel_dir = dwg_path2.Substring(save_path2.Length).Trim('\\');

                                        old_machine_dwg_dir = Path.GetDirectoryName(rel_dir);
                                    }

                                    // isUpload is set to true and not changed in this loop, so
                                    // each upload branch below runs whenever its file exists.
                                    bool isUpload = true;
                                    string target_machine_dwg_dir = null;

                                    // A local file at file_file_path takes precedence; only when
                                    // it is missing is the plot file from file_path uploaded
                                    // instead.
                                    if (File.Exists(file_path))
                                    {
                                        target_machine_dwg_dir = Path.GetFileName(file_path);

                                        bool usezip = BIMHelper.CheckWillZIPFiles(file_path, null);

                                        // Files chosen for zipping are exported and uploaded as
                                        // one archive, whose affix id also becomes the target
                                        // directory value. Other files are uploaded directly, and
                                        // their name is recorded in zipAffixID.
                                        if (usezip)
                                        {
                                            pdfFileName = BIMHelper.ExportAndUploadZipFile(file, null, file_path, old_machine_dwg_dir, out zipAffixID);
                                            target_machine_dwg_dir = zipAffixID;
                                        }
                                        else
                                        {
                                            zipAffixID = Path.GetFileName(file_path);

                                            if (isUpload)
                                            {
                                                file.Upload(null, file_path, old_machine_dwg_dir, ref pdfFileName, ref errorMessage);
                                            }
                                        }

                                        if (isUpload && !logFieldResult)
                                        {
                                            string ftp_path_of_file_name = null;
                                            // The non-short-circuit | evaluates all three
                                            // conditions; any one of them sends results to the
                                            // design results folder named with print_datetime. The
                                            // result catalog is inserted while drawing_type is
                                            // still empty; once a non-empty drawing_type is read,
                                            // later rows skip the insert.
                                            if (!string.IsNullOrEmpty(task_guid) | createResultCatalog | reloadWorkflowList)
                                            {
                                                ftp_path_of_file_name = "设计成果/" + print_datetime;
                                                if (catalogRow != null && string.IsNullOrEmpty(drawing_type))
                                                {
                                                    drawing_type = GetHashtableString(printParams, "drawing_type");
                                                    DataUtility.InsertCatalogData(WebService.s_UserID, prj_id, catalog_id, ftpid,
                                                        null, drawing_type, null, false, true, 1, out catalogid, ref errorMessage);
                                                }
                                            }

                                            int uploadFileId = -1;
                                            BIMFile uploadFile = new BIMFile(fileName);
                                            uploadFile.proj_id = file.proj_id;
                                            // FullUploadDwg is forced on for this upload and
                                            // restored in finally, so the previous setting comes
                                            // back even if UploadDwgFile throws.
                                            bool fullUploadDwg = uploadFile.FullUploadDwg;
                                            try
                                            {
                                                uploadFile.FullUploadDwg = true;
                                                uploadFile.IsBIMCatalogFile = BIMHelper.IsCurrProjectFile;
                                                uploadFile.UploadDwgFile(file_path, true, catalog_xml, catalog_xml, configure, barCode, plot_file_path,
                                                    null, false, old_machine_dwg_dir, ref pdf_signFileID, ref file_ids, ref uploadFileId, ref errorMessage);
                                            }
                                            finally
                                            {
                                                uploadFile.FullUploadDwg = fullUploadDwg;
                                            }
                                            // The sign file id returned by UploadDwgFile drives
                                            // the archive-flag update and the lookup of the plot
                                            // and PDF affix ids.
                                            DataUtility.UpdateCadFile(pdf_signFileID, file_IsFileToArch, null, null, SignTemplateName,
                                                file_IsNotFileToArchReason, file_IsFileToArchConfig, file_IsNotFileToArchReasonConfig, 0,
                                                ftp_path_of_file_name, ref errorMessage);
                                            DataUtility.GetPlotAffixid(pdf_signFileID, out pltAffixID, out pdfAffixID, ref errorMessage);
                                        }
                                    }
                                    else if (File.Exists(plot_file_path))
                                    {
                                        isSplitDrawingInfo = false;
                                        target_machine_dwg_dir = Path.GetFileName(plot_file_path);
                                        if (isUpload)
                                        {
                                            // A plot file is uploaded as plt to the project, which
                                            // yields its affix id.
                                            file.UploadCadProjectFile(null, prj_id, plot_file_path, "plt", 0, ref pltAffixID, ref errorMessage);
                                        }
                                    }

                                    // Although typed as a thread start, the delegate is invoked
                                    // directly on this thread with a process file id. It captures
                                    // this row's file id, template, barcode and plot affix, and
                                    // acts only for PDF sign types with a template and an affix
                                    // id.
                                    ParameterizedThreadStart addSignPdfFile = obj =>
                                    {
                                        if (isPdfSignType && template_id > 0 && !string.IsNullOrEmpty(pltAffixID))
                                        {
                                            int signProcessFileId = Convert.ToInt32(obj);
                                            // One table per file id collects sign entries across
                                            // all data entities of that file.
                                            if (!all_pdfSignFiles.ContainsKey(fileID))
                                            {
                                                all_pdfSignFiles[fileID] = new DataTable();
                                            }
                                            DataTable signFiles = all_pdfSignFiles[fileID];
                                            DataTable signInfo = SignService.GetPdfSignInfo(fileID, signProcessFileId);
                                            SignService.AddSignPdfFile(signProcessFileId, template_id, signInfo, barCode, sealids, ref signFiles);
                                        }
                                    };

                                    // For PDF or Office source files with an uploaded name, the
                                    // attachment id is replaced. A PDF uses the uploaded name
                                    // directly; an Office file is converted to a preview PDF,
                                    // copied under the original file name and uploaded.
                                    if (file_name.Length > 0 && !string.IsNullOrEmpty(pdfFileName) &&
                                        (BIMHelper.IsPdfFile(ftp_path) || BIMHelper.IsOfficeFile(ftp_path)))
                                    {
                                        if (BIMHelper.IsPdfFile(ftp_path))
                                        {
                                            pltAffixID = pdfFileName;
                                        }
                                        else if (BIMHelper.IsOfficeFile(ftp_path))
                                        {
                                            plot_file_path = FileService.ConvertPreviewPdf(pdfFileName);
                                            if (!string.IsNullOrEmpty(plot_file_path) && File.Exists(plot_file_path))
                                            {
                                                string preview_path = Path.Combine(Path.GetDirectoryName(plot_file_path), file_name);
                                                FileService.CopyFile(plot_file_path, preview_path);
                                                file.Upload(progress, preview_path, old_machine_dwg_dir, ref pltAffixID, ref errorMessage);
                                            }
                                        }

                                        // The new attachment id is written back to the sign file
                                        // record.
                                        if (!string.IsNullOrEmpty(pltAffixID))
                                        {
                                            ParameterBuilder pm = new ParameterBuilder();
                                            pm.AddParameter("file_id", pdf_signFileID);
                                            pm.AddParameter("FZ_ATTACHMENT_ID", pltAffixID);
                                            DataUtility.UpdateFileInfo(pm);
                                        }
                                    }

                                    // In the non-flow sign-design case the file goes into the data
                                    // entity of the wfTaskRow entry, which must be present. An
                                    // older process file with the same plot name is deleted before
                                    // the new one is added, so repeated prints replace it instead
                                    // of adding a copy.
                                    if (is_not_flow_sign_design)
                                    {
                                        string pdf_signFile_name = Path.GetFileName(plot_file_path);
                                        string old_dataentity_guid = row["dataentity_id"].ToString();
                                        DataUtility.DeleteWfProcessFile(old_dataentity_guid, pdf_signFile_name);

                                        int process_file_id = DataUtility.AddWfProcessFiles(old_dataentity_guid, null, -1, pdf_signFileID, 0,
                                            null, pdfFileName, null, pltAffixID, pdfAffixID, file_md5code, target_machine_dwg_dir, wf_process_actinst_id,
                                            dic_others, ref errorMessage);

                                        if (isPdfSignType && template_id > 0)
                                        {
                                            addSignPdfFile(process_file_id);
                                        }
                                    }
                                    else
                                    {
                                        // In flow printing, each name in the md5code list gets its
                                        // data entity, cached in dataEntityPair, and the file is
                                        // added to every one of them.
                                        foreach (string GroupDetail_group_name in md5str.Split(','))
                                        {
                                            //创建选项卡数据
                                            string dataentity_id;
                                            if (dataEntityPair.ContainsKey(GroupDetail_group_name))
                                            {
                                                dataentity_id = dataEntityPair[GroupDetail_group_name];
                                            }
                                            else
                                            {
                                                dataentity_id = BIMHelper.CreateDataEntity(dept_union, GroupDetail_group_name, wf_process_id, wf_process_actinst_id, useDefaultTool, print_date, sealids, print_type, pickPointTool, pageRange, printRange, globalParam);

                                                dataEntityPair[GroupDetail_group_name] = dataentity_id;
                                            }

                                            int process_file_id = DataUtility.AddWfProcessFiles(dataentity_id, null, -1, pdf_signFileID, 0,
                                                null, pdfFileName, null, pltAffixID, pdfAffixID, file_md5code, target_machine_dwg_dir, wf_process_actinst_id,
                                                dic_others, ref errorMessage);
                                            //同步打印结果
                                            if (isSplitDrawingInfo && pdf_signFileID > -1)
                                            {

                                                // Drawing info is split into the entity only while
                                                // isSplitDrawingInfo holds and the upload produced a
                                                // sign file id.
                                                DataUtility.AddSplitDrawinginfo(pdfFileName, pdf_signFileID,
                                                    Path.GetFileName(file_path), dr, dataentity_id);
                                            }
                                            addSignPdfFile(process_file_id);
                                        }
                                    }

                                    // The replace remark is fetched once per file id, however many
                                    // rows share that id.
                                    if (!DataUtility.ExistReplaceDwgRemark(table_workFlowPrintSetting, fileID))
                                    {
                                        string replaceDwgRemark = CADExt.CadUtility.GetReplaceDwgRemark(ftp_path);

                                        DataUtility.AddReplaceDwgRemark(table_workFlowPrintSetting, fileID, Path.GetFileName(ftp_path), replaceDwgRemark);
                                    }
                                }


                                #endregion foreach

                                // The collected sign tables are submitted per file together with
                                // the department union.
                                foreach (KeyValuePair<int, DataTable> kp in all_pdfSignFiles)
                                {
                                    SignService.AddSignPdfFiles(dept_union, kp.Value);
                                }
                            }
                        }

                        if (BIMHelper.IsCurrProjectFile)
                        {
                            // result_action must be present. The tree is refreshed only when there
                            // is an action and no task; if catalog_xml has no node yet, its parent
                            // folder node is reloaded instead.
                            string result_action = printParams["result_action"].ToString();
                            BIMDesignPanel designPanel = BIMDesignPanel.Instance;
                            if (!string.IsNullOrEmpty(result_action) && string.IsNullOrEmpty(task_guid))
                            {
                                TreeNode node = designPanel.GetTreeNodeByPath(catalog_xml);
                                if (node == null)
                                {
                                    node = designPanel.GetTreeNodeByPath(Path.GetDirectoryName(catalog_xml));
                                    if (node != null)
                                    {
                                        designPanel.ReflashNode(node, true);
                                    }
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(catalog_xml) && !string.IsNullOrEmpty(prj_local_dir))
                        {
                            // An empty local folder for the result catalog is removed after
                            // upload; a folder that still holds files stays.
                            string upload_dir = Path.Combine(prj_local_dir, catalog_xml);

                            if (Directory.Exists(upload_dir) && Directory.GetFiles(upload_dir).Length == 0)
                            {
                                Directory.Delete(upload_dir);
                            }
                        }

                        // The sign-design case reloads the process files; flow printing starts one
                        // workflow instance per created data entity through SaveRemarkInfo.
                        if (is_not_flow_sign_design)
                        {
                            BIMHelper.ExecuteReloadProcessFiles();
                        }
                        else if (is_flow)
                        {
                            foreach (string GroupDetail_group_name in dataEntityPair.Keys)
                            {
                                string dataEntity = dataEntityPair[GroupDetail_group_name];
                                SaveRemarkInfo(prj_id, dataEntity, workflow_id, table_workFlowPrintSetting);
                            }
                        }
                    }
                }
            }
        }

        private void SaveRemarkInfo(string prj_id, string dataEntity, string workflow_guid, DataTable table_workFlowPrintSetting)
        {
            // Without a workflow id, no remarks are saved and no instance is created.
            if (string.IsNullOrEmpty(workflow_guid)) return;
            int errorId = -1;
            string errorMessage = null;
            string appLink = null;
            using (Progress progress = new Progress("正在创建流程实例..."))
            {
                // Replace remarks are saved to the data entity before the instance is created.
                DataUtility.SaveReplaceDwgRemark(dataEntity, table_workFlowPrintSetting);

                bool isCreateSuccess = FlowService.CreateWfInstance(workflow_guid, prj_id, dataEntity, out errorId, out appLink, out errorMessage);

                if (isCreateSuccess)
                {
                    FlowService.OpenWorkflowItem(appLink, errorId, false, true);
                }
                else
                {
                    // The progress is disposed before the error is shown, so it is closed while
                    // the message is on screen.
                    progress.Dispose();
                    BIMHelper.ShowMessage(errorMessage);
                }
            }
        }
        
        /// <summary>
        /// 更新dwg属性
        /// </summary>
        /// <param name="fileXml"></param>
        /// <param name="propertiesXml"></param>
        public virtual void UpdateDwgProperty(DataSet dsDrawingInfo, string fileXml, string propertiesXml, ref bool closeFile)
        {
            // A fixed token in the file XML is turned back into an ampersand before parsing.
            // XmlResolver is null, so external resources referenced by the document are not
            // fetched.
            fileXml = fileXml.Replace("&_26PrjDatabase_26&", "&");
            BIMSession session = BIMSession.Create();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(fileXml);

            //获取修改后的属性值

            DataSet dsProprety = new DataSet();
            BIMFile file = new BIMFile("");
            // The property XML is read as UTF-8 into one DataSet that every listed file shares.
            using (Stream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(propertiesXml)))
            {
                dsProprety.ReadXml(xmlStream);
            }

            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/files/file");
            //如果对多个图进行修改，则这些图，需要执行保存操作
            bool isBatchUpdate = xmlNodeList.Count > 1;

            // Each /files/file element names a drawing in its dwgfile attribute. Elements without
            // one, or with an extension other than .dwg, are skipped; more than one element marks
            // the run as a batch update.
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                XmlElement xmlele = xmlNode as XmlElement;

                string localFileName = xmlele.GetAttribute("drawingnumber");
                string fullFileName = xmlele.GetAttribute("dwgfile");

                if (string.IsNullOrEmpty(fullFileName)) { continue; }

                string ext = Path.GetExtension(fullFileName);
                if (!ext.Equals(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // With the project tab, dwgfile is relative to the project directory, and a
                // missing file is downloaded first; files still missing are skipped. Otherwise
                // dwgfile is used as given and must already exist.
                if (BIMHelper.ShowProjectTab)
                {
                    string localpath = Path.Combine(BIMDesignPanel.Instance.PrjNameDirectory, fullFileName);

                    //如果文件不存在，则需要从服务器中下载文件
                    if (!File.Exists(localpath))
                    {
                        file.DownloadDwgFile(localpath, true);
                    }

                    if (!File.Exists(localpath))
                    {
                        continue;
                    }

                    UpdateDwgProperty(localpath, dsDrawingInfo, dsProprety, isBatchUpdate, ref closeFile);
                }
                else if (File.Exists(fullFileName))
                {
                    UpdateDwgProperty(fullFileName, dsDrawingInfo, dsProprety, isBatchUpdate, ref closeFile);
                }
            }
        }

        public virtual void UpdateDwgProperty(string filePath, DataSet dsDrawingInfo,
            DataSet newProperty, bool isBatchUpdate, ref bool closeFile)
        {
            // Uses the default loading text.
            UpdateDwgProperty(filePath, dsDrawingInfo, newProperty, isBatchUpdate, ref closeFile, "正在保存修改的属性...");
        }

        public virtual void UpdateDwgProperty(string filePath, DataSet dsDrawingInfo,
            DataSet newProperty, bool isBatchUpdate, ref bool closeFile, string loadingText)
        {
            string value = null;
            BIMSession session = BIMSession.Create();
            // Whether the file was already open is recorded before OpenDocument, because that
            // state decides below whether the file is closed.
            bool isOpen = IsDocumentOpen(filePath);
            OpenDocument(filePath);

            //获取指定图纸的属性值
            if (dsDrawingInfo == null)
            {
                DataSet dwgProperty = null;
                // Without drawing info, it is read from the open drawing with extraction rules
                // off. A null property set stops the update with a message.
                session.GetDwgProperty(true, filePath, true, null, false, out dsDrawingInfo, out dwgProperty);
                if (dwgProperty == null)
                {
                    BIMHelper.ShowMessage("修改的图纸属性为空或该图纸内部字段存在重复定义！");
                    return;
                }
            }
            DataSet dsNewProperty = null;
            string column = null;
            // The key column of the new property table is chosen in this order: handle, layout,
            // spaceHandle, spacename. It matches edited rows to template properties by handle.
            if (newProperty.Tables[0].Columns.Contains("handle"))
            {
                column = "handle";
            }
            else if (newProperty.Tables[0].Columns.Contains("layout"))
            {
                column = "layout";
            }
            else if (newProperty.Tables[0].Columns.Contains("spaceHandle"))
            {
                column = "spaceHandle";
            }
            else if (newProperty.Tables[0].Columns.Contains("spacename"))
            {
                column = "spacename";
            }

            foreach (DataRow drowInfo in dsDrawingInfo.Tables[0].Rows)
            {
                DataRow[] dr;
                string cofig = drowInfo["configure"].ToString();
                // Each drawing row's configure string, built by GetDwgProperty, is parsed into
                // template text properties; rows that parse to nothing are skipped.
                DataSet editProperty = DataUtility.GetTemplateTextProperty(cofig, ref value);
                if (editProperty == null) continue;

                editProperty.Tables[0].Columns.Add("fileid", typeof(string));
                editProperty.Tables[0].Columns.Add("fpath", typeof(string));
                editProperty.Tables[0].Columns.Add("use_field", typeof(int));

                if (dsNewProperty == null)
                {
                    // 将完整数据集复制出来,防止新数据集中新增的数据无法复制到各子图中，影响插入效果
                    dsNewProperty = editProperty.Clone();
                }
                long handle = Convert.ToInt64(drowInfo["handle"]);

                // When the new properties carry fileid, only those for this drawing row's handle
                // are taken; otherwise every new row is applied to each drawing row.
                if (newProperty.Tables[0].Columns.Contains("fileid"))
                {
                    dr = newProperty.Tables[0].Select(@"fileid=" + handle);
                }
                else
                {
                    dr = newProperty.Tables[0].Select();
                }
                //修改指定的属性试
                foreach (DataRow dr1 in dr)
                {
                    // Rows whose pos column holds anything other than layout are not applied here.
                    if (dr1.Table.Columns.Contains("pos") && dr1["pos"].ToString() != "layout")
                    {
                        continue;
                    }

                    DataRow[] rows = editProperty.Tables[0].Select(
                        string.Format("handle={0}", dr1[column]));

                    foreach (DataRow dr2 in rows)
                    {
                        // The new text is taken from value (into string), else from fieldvalue
                        // (into value), else from string (into string). Each match is tagged with
                        // the drawing handle and copied into dsNewProperty.
                        if (dr1.Table.Columns.Contains("value"))
                        {
                            dr2["string"] = dr1["value"];
                        }
                        else if (dr1.Table.Columns.Contains("fieldvalue"))
                        {
                            dr2["value"] = dr1["fieldvalue"];
                        }
                        else if (dr1.Table.Columns.Contains("string"))
                        {
                            dr2["string"] = dr1["string"];
                        }

                        if (dr1.Table.Columns.Contains("use_field"))
                        {
                            dr2["use_field"] = dr1["use_field"];
                        }
                        dr2["fileid"] = handle;

                        dsNewProperty.Tables[0].ImportRow(dr2);
                    }
                }
                // Properties that share a use_field with an edited property are also collected,
                // unless a property of the same name is already queued. They are imported after
                // the scan, so dsNewProperty does not change while it is enumerated.
                List<DataRow> changeRows = new List<DataRow>();

                foreach (DataRow dataChange in dsNewProperty.Tables[0].Rows)
                {
                    string usefield = dataChange.Table.Columns.Contains("use_field") ? dataChange["use_field"].ToString() : null;
                    if (string.IsNullOrEmpty(usefield))
                    {
                        continue;
                    }

                    DataRow[] drs = editProperty.Tables[0].Select(
                        string.Format("use_field='{0}'", usefield));

                    foreach (DataRow fieldRow in drs)
                    {
                        if (dsNewProperty.Tables[0].Select(@"propertyname=N'" +
                            fieldRow["propertyname"]?.ToString() + @"'").Length == 0)
                        {
                            fieldRow["use_field"] = dataChange["use_field"];
                            changeRows.Add(fieldRow);
                        }
                    }
                }

                foreach (DataRow changeRow in changeRows)
                {
                    dsNewProperty.Tables[0].ImportRow(changeRow);
                }
            }
            // updateDWGInfo

            UpdateDwgProperty(filePath, dsDrawingInfo, dsNewProperty, loadingText);

            // If the file was already open, it stays open. If not, a batch leaves it open, and a
            // single update toggles closeFile: the first call returns true, and the next call
            // passing true closes the file and returns false.
            if ((!isOpen))
            {
                if (isBatchUpdate)
                {
                    //由于在BIMSessionToCad类中启动了保存操作，所以这里不再执行关闭动作。
                    closeFile = false;
                }
                else
                {
                    if (closeFile)
                    {
                        Close(filePath);
                        closeFile = false;
                    }
                    else
                    {
                        closeFile = true;
                    }
                }
            }
            else
            {
                closeFile = false;
            }
        }

        public virtual void UpdateDwgProperty(string dwgFilePath, DataSet dsDwgInfo,
            DataSet dsProperty, string loadingText)
        {
            // Non-DWG paths are ignored. For DWG files, the shared SignLayer and the loading text
            // go to CAD together with both data sets.
            if (!IsDwg(dwgFilePath))
            {
                return;
            }
            try
            {
                CADExt.CadUtility.UpdateDwgProperty(dwgFilePath, BIMHelper.SignLayer, loadingText, dsDwgInfo, dsProperty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 获取cad安装路径
        /// </summary>
        public string GetCadInstallPath()
        {
            // The path is the folder of the executing assembly.
            string currentDir = Assembly.GetExecutingAssembly().Location;

            return Path.GetDirectoryName(currentDir);
        }

        /// <summary>
        /// These commands are supplied by the concrete session; Create returns an AutoCADKit.
        /// </summary>
        public abstract void DoCreateBlock();
        public abstract void DoInsertBlock(string dwgFilePath);
        public abstract void DoSplitDrawing(string dwgFilePath);
        public abstract void DoOneKeyBringup(string dwgFilePath);
        public abstract void DoInsertExternalRef(string dwgFilePath, bool isComponent);
        public abstract void DoInsertExternalRef(string dwgFilePath, TreeNode refFileNode);
        public abstract void DoOneKeyConditions(string dwgFilePath);
        public abstract void DoBatchBringup();
        public abstract void DoSubmitFile(bool show_dialog);
        public abstract void DoSubmitEndProduct();
        public abstract void DoCreateDwgDirectory();
        public abstract void DoCopyFiles();
        public abstract void DoBatchDwgPrint_Old(bool isFileToArch);
        public abstract void DoSubmitComponent();
        public abstract void DoSignSheetFile();
        public abstract void DoMatchPlotFiles();

    }
}
