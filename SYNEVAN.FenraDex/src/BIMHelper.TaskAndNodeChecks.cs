/*
 * Static helpers on the BIMHelper partial class, used by the design and workflow panels. The first
 * group tells DesignBrowser processes to run a script. It writes the script to a numbered temp
 * file, then posts a window message that carries that number. Task helpers classify workflow task
 * rows as start, design, verify or check-flow tasks, using row columns and configured task-name
 * lists. Tree helpers walk a node's parents or children to collect nodes, find IDs and test what
 * kind of row a tag holds. File helpers filter by extension, detect changed locked files and
 * external components, upload or download them through a BIMFile, and map paths between the
 * project directory and its local copy.
 */
#define BIM
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Windows.Forms;

using Newtonsoft.Json;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.ApplicationServices;

using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using Newtonsoft.Json.Linq;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        #region 当在BIM中修改模型数据，然后通知AutoCAD重新加载文件

        //在ez浏览器中 执行特定JS
        public static void ExecuteJavaScript(int ezbrowser_id, string javaScript)
        {
            #region

            // The lock covers the whole sequence: increment the shared index, write the file, post
            // the message. Without it, two callers could get the same index or overwrite each
            // other's script file.
            lock (s_ezbrowser_wm_lock)
            {
                // Ids below 1 are treated as "no browser", and the method returns without doing
                // anything.
                if (ezbrowser_id < 1)
                {
                    return;
                }

                Process process = Process.GetProcessById(ezbrowser_id);
                if (process == null)
                {
                    return;
                }

                // Pre-increment, so the first call uses 1. For example, the third call writes
                // "exe_3.temp" and posts 3. The receiving window can then find the script by
                // number.
                int wParam = ++s_ezbrowser_wm_js_index;
                string filepath = System.IO.Path.Combine(BIMHelper.TempDirectory, "exe_" + wParam + ".temp");
                // A file left from an earlier use of the same index is removed first, so only the
                // new script is in place.
                if (System.IO.File.Exists(filepath))
                {
                    FileService.DeleteFile(filepath);
                }

                System.IO.File.WriteAllText(filepath, javaScript);

                // The file is not deleted here, because the browser must still read it after the
                // message arrives.
                PostMessage(process.MainWindowHandle, WM_ExecuteJavaScript, 0, wParam);
            }

            #endregion 
        }


        /// <summary>
        /// Every running process named DesignBrowser gets the reload script, each through its own
        /// numbered temp file.
        /// </summary>
        public static void ExecuteReloadProcessFiles()
        {
            #region

            //查找所有DesignBrowser进程，执行JS重新加载文件
            Process[] EZBrowsers = Process.GetProcessesByName("DesignBrowser");
            foreach (Process EZBrowser in EZBrowsers)
            {
                ExecuteJavaScript(EZBrowser.Id, "BIM_Design_CAD2016.reloadFiles()");
            }
            #endregion 
        }

        #endregion
 

        #region

        /// <summary>
        /// A row is a start task when either column holds "1". Both columns must exist, or the
        /// indexer throws.
        /// </summary>
        public static bool IsStartWfTask(DataRow taskRow)
        {
            return taskRow["啟動"].ToString() == "1" || taskRow["StartYN"].ToString() == "1";
        }

        /// <summary>
        /// The result defaults to the start-task flag. If the DataID belongs to a check, coop or
        /// component flow and that flow's config value is non-empty, the result becomes "is the
        /// lower-cased task name in the comma list". Example: config "design,draw" and task
        /// "Design" gives "design", which is found, so the result is true even for a non-start
        /// task.
        /// </summary>
        public static bool IsDeignWfTask(DataRow taskRow)
        {
            if (taskRow == null)
            {
                return false;
            }

            string fileTypes = null;
            string dataid = taskRow["DataID"].ToString();
            bool firstTask = IsStartWfTask(taskRow);
            string taskName = taskRow["TaskName"].ToString().ToLower();

            // The first DataID test that matches picks the config key, so a DataID matching
            // several kinds uses the check-flow list.
            if (DataUtility.CheckIsCheckFlowDataID(dataid))
            {
                fileTypes = BIMConfig.GetBIMValue("BIM_WF_DesignTaskOfCheckFlow");
            }
            else if (DataUtility.CheckIsCoopFlowDataID(dataid))
            {
                fileTypes = BIMConfig.GetBIMValue("BIM_WF_DesignTaskOfCoopFlow");
            }
            else if (DataUtility.CheckIsComponentDataID(dataid))
            {
                fileTypes = BIMConfig.GetBIMValue("BIM_WF_DesignTaskOfCheckComponentFlow");
            }

            if (!string.IsNullOrEmpty(fileTypes))
            {
                // Only the task name is lower-cased. The config entries are compared as Split
                // returns them, so upper-case entries in the config never match.
                List<string> taskNames = DataUtility.Split(fileTypes, ',');
                firstTask = taskNames.Contains(taskName);
            }

            return firstTask;
        }

        /// <summary>
        /// This mirrors IsDeignWfTask, but the default is "not a start task". The configured verify
        /// list overrides that default when one applies.
        /// </summary>
        public static bool IsVerifyWfTask(DataRow taskRow)
        {
            if (taskRow == null)
            {
                return false;
            }

            string fileTypes = null;
            string dataid = taskRow["DataID"].ToString();
            bool firstTask = !IsStartWfTask(taskRow);
            string taskName = taskRow["TaskName"].ToString().ToLower();

            if (DataUtility.CheckIsCheckFlowDataID(dataid))
            {
                fileTypes = BIMConfig.GetBIMValue("BIM_WF_VerifyTaskOfCheckFlow");
            }
            else if (DataUtility.CheckIsCoopFlowDataID(dataid))
            {
                fileTypes = BIMConfig.GetBIMValue("BIM_WF_VerifyTaskOfCoopFlow");
            }
            else if (DataUtility.CheckIsComponentDataID(dataid))
            {
                fileTypes = BIMConfig.GetBIMValue("BIM_WF_VerifyTaskOfCheckComponentFlow");
            }

            if (!string.IsNullOrEmpty(fileTypes))
            {
                List<string> taskNames = DataUtility.Split(fileTypes, ',');
                firstTask = taskNames.Contains(taskName);
            }

            return firstTask;
        }

        /// <summary>
        /// A task counts as a check-flow task if its SpecialtyRelations value is a flow DataID, or
        /// if its name matches the configured name list.
        /// </summary>
        public static bool IsECheckFlowTask(DataRow taskRow)
        {
            return IsECheckFlowTask(taskRow["SpecialtyRelations"].ToString()) || IsECheckFlowTask_Old(taskRow);
        }

        public static bool IsECheckFlowTask_Old(DataRow taskRow)
        {
            string taskName = taskRow["TaskName"].ToString();
            string taskNames = BIMConfig.GetBIMValue("BIM_WF_TaskNamesOfECheckFlow");
            // This is a substring search over the whole config string, ignoring case. For example,
            // task "check" matches the config "precheck,audit". An empty task name matches any
            // non-empty list.
            return !string.IsNullOrEmpty(taskNames) && taskNames.IndexOf(taskName, StringComparison.OrdinalIgnoreCase) > -1;
        }

        public static bool IsECheckFlowTask(string dataid)
        {
            return DataUtility.CheckIsCheckFlowDataID(dataid) ||
                   DataUtility.CheckIsCoopFlowDataID(dataid) ||
                   DataUtility.CheckIsComponentDataID(dataid);
        }

        #endregion

        #region

        /// <summary>
        /// Returns -1 when the FA_ID column is missing or empty. Non-numeric text makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public static int GetWorkItemID(DataRow dr)
        {
            if (dr.Table.Columns.Contains("FA_ID"))
            {
                string fA_ID = dr["FA_ID"].ToString();
                return string.IsNullOrEmpty(fA_ID) ? -1 : Convert.ToInt32(fA_ID);
            }

            return -1;
        }

        #endregion

        #region

        public static bool IsWfTaskFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            string wfPanelName = BIMProjectPanel.s_WorkflowPanelName;
            if (string.IsNullOrEmpty(wfPanelName))
            {
                return false;
            }
            // The panel name must appear as a whole directory segment. With panel "WF",
            // "D:\P\WF\a.dwg" matches but "D:\P\WF2\a.dwg" does not.
            return filePath.Contains($@"\{wfPanelName}\");
        }

        /// <summary>
        /// Reads test-bim-config.json from DesignDirectory. A missing file, empty text or a null
        /// deserialization all give an empty dictionary, so callers never receive null.
        /// </summary>
        public static Dictionary<string, string> GetTestConfigXXX()
        {
            Dictionary<string, string> testBIMConfigs = null;
            string testBIMConfigJson = Path.Combine(DesignDirectory, @"test-bim-config.json");
            if (File.Exists(testBIMConfigJson))
            {
                string json = File.ReadAllText(testBIMConfigJson);
                if (!string.IsNullOrEmpty(json))
                {
                    testBIMConfigs = JsonUtil.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
            return testBIMConfigs == null ? new Dictionary<string, string>() : testBIMConfigs;
        }

        #endregion

        #region 文件类型

        public static bool CheckFileTypes(string filepath)
        {
            // The list is cached in the static s_fileTypes. Config is read only while the cache is
            // empty, and if config is also empty the cache falls back to "dwg,acp".
            if (string.IsNullOrEmpty(s_fileTypes))
            {
                s_fileTypes = BIMConfig.GetBIMValue("BIM_UploadFile_FileTypes");
            }
            if (string.IsNullOrEmpty(s_fileTypes))
            {
                s_fileTypes = "dwg,acp";
            }
            // The leading dot is trimmed and the extension lower-cased. For example, "C:\a\B.DWG"
            // gives "dwg", which matches the default list.
            string ext = Path.GetExtension(filepath).Trim(new char[] { '.' }).ToLower();
            // Entries are not trimmed, so a config like "dwg, acp" holds " acp", which no
            // extension equals. A file with no extension matches only an empty entry, such as one
            // made by a trailing comma.
            string[] exts = s_fileTypes.Split(new char[] { ',' });
            foreach (string k in exts)
            {
                if (string.Equals(ext, k, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the supported paths in their input order. Unsupported ones are dropped without
        /// notice.
        /// </summary>
        public static List<string> CheckFileTypes(string[] filepaths)
        {
            List<string> supportfilepaths = new List<string>();
            foreach (string filepath in filepaths)
            {
                if (CheckFileTypes(filepath))
                {
                    supportfilepaths.Add(filepath);
                }
            }
            return supportfilepaths;
        }

        #endregion

        #region 右键菜单操作工作流任务

        /// <summary>
        /// When the workflow panel instance exists, its IsRunWorkflow answer is returned and the
        /// node is not inspected at all.
        /// </summary>
        public static bool ChekIsRunningWfTask(TreeNode wfTaskNode)
        {
            #region

            if (EZWorkflowPanel.Instance != null)
            {
                return EZWorkflowPanel.Instance.IsRunWorkflow();
            }

            // The task node's Tag must be a DesignNodeTag with a WFTaskDataRow, or the following
            // lines throw.
            BIMDesignPanel.DesignNodeTag wfTaskTag = GetWfTaskNode(wfTaskNode).Tag as BIMDesignPanel.DesignNodeTag;

            int TASKa_status = Convert.ToInt32(wfTaskTag.WFTaskDataRow["TASKa_status"]);

            // An FAA_Status above 20 makes the task count as not running, whatever TASKa_status
            // says. Otherwise only TASKa_status 11 or 12 counts as running.
            if (wfTaskTag.WFTaskDataRow.Table.Columns.Contains("FAA_Status"))
            {
                int status = Convert.ToInt32(wfTaskTag.WFTaskDataRow["FAA_Status"]);
                if (status > 20)
                {
                    return false;
                }
            }

            return TASKa_status == 11 || TASKa_status == 12;

            #endregion 
        }

        /// <summary>
        /// Files may be appended only while the task is running and it is either a start task or a
        /// design task.
        /// </summary>
        public static bool CheckWfFileAppendable(TreeNode wfTaskNode)
        {
            BIMDesignPanel.DesignNodeTag wfTaskTag = GetWfTaskNode(wfTaskNode).Tag as BIMDesignPanel.DesignNodeTag;

            return ChekIsRunningWfTask(wfTaskNode) && (IsStartWfTask(wfTaskTag.WFTaskDataRow) || IsDeignWfTask(wfTaskTag.WFTaskDataRow));
        }
        #endregion 
        #region

        /// <summary>
        /// Depth-first, pre-order recursion. The outer call passes a null parentNode, which clears
        /// the list. Nested calls pass the current node, so results accumulate in one list.
        /// </summary>
        public static void GetCheckedNodes(TreeView tv,TreeNode parentNode, ref List<TreeNode> fileNodes)
        {
            if (fileNodes == null)
            {
                fileNodes = new List<TreeNode>();
            }

            if (parentNode == null)
            {//第一次
                fileNodes.Clear();
            }

            TreeNodeCollection nodes = parentNode == null ? tv.Nodes : parentNode.Nodes;
            foreach (TreeNode node in nodes)
            {
                // Only tagged, checked nodes are collected. Their children are still visited, so a
                // checked child under an unchecked parent is found.
                if (node.Tag != null)
                {
                    if (node.Checked)
                    {
                        fileNodes.Add(node);
                    }
                }

                GetCheckedNodes(tv, node, ref fileNodes);
            }
        }

        /// <summary>
        /// Same traversal as GetCheckedNodes without the filter. Every node is listed in
        /// depth-first pre-order, parents before their children.
        /// </summary>
        public static void GetAllNodes(TreeView tv, TreeNode parentNode, ref List<TreeNode> fileNodes)
        {
            if (fileNodes == null)
            {
                fileNodes = new List<TreeNode>();
            }

            if (parentNode == null)
            {//第一次
                fileNodes.Clear();
            }

            TreeNodeCollection nodes = parentNode == null ? tv.Nodes : parentNode.Nodes;
            foreach (TreeNode node in nodes)
            {
                fileNodes.Add(node);

                GetAllNodes(tv, node, ref fileNodes);
            }
        }
        #endregion 

        #region

        /// <summary>
        /// Expands every ancestor up to the root so the node becomes visible. The node itself is
        /// left as it is.
        /// </summary>
        public static void ExpendTreeNode(TreeNode node)
        {
            for (TreeNode pn = node.Parent; pn != null; pn = pn.Parent)
            {
                pn.Expand();
            }
        }
        #endregion 

        #region 文件到服务器

        #region

        /// <summary>
        /// Returns false when the file is missing. The drawing is saved before its row is looked
        /// up, so the comparison that follows sees the current content.
        /// </summary>
        public static bool CheckLockFileChanged(string dwgFilePath)
        {
            string proj_id = WebService.s_Proj_id;

            if (!File.Exists(dwgFilePath))
            {
                return false;
            }
            CadUtility.Save(dwgFilePath);

            DataRow fileRow = DataUtility.GetFileRow(proj_id, dwgFilePath, true);
            return CheckLockFileChanged(fileRow);
        }

        public static bool CheckLockFileChanged(TreeNode fileNode)
        {
            BIMDesignPanel.DesignNodeTag tag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
            return CheckLockFileChanged(tag.FileDataRow);
        }

        /// <summary>
        /// A file counts as changed only when the current user holds it (UserID matches) and
        /// CheckIsLatestVersion reports false for the local copy.
        /// </summary>
        public static bool CheckLockFileChanged(DataRow fileRow)
        {
            #region

            if (fileRow == null)
            {
                return false;
            }

            if (fileRow["UserID"].ToString() != WebService.s_UserID)
            {
                return false;
            }

            string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
            // The row's LocalPath is relative to the design panel's project directory.
            string dwgFilePath = Path.Combine(prjNameDirectory, fileRow["LocalPath"].ToString());

            #endregion 
            if (!File.Exists(dwgFilePath))
            {
                return false;
            }
            // Saves again here, because the TreeNode and DataRow overloads reach this point
            // without the save in the path overload.
            CadUtility.Save(dwgFilePath);

            bool un = CheckIsLatestVersion(dwgFilePath, fileRow, false);
            return !un;
        }

        #endregion
        #region 外部组件


        /// <summary>
        /// Returns null when the file is not a DWG, the project tab is hidden, no work-area root is
        /// found, or an exception is logged. Otherwise it returns a DataSet whose first table holds
        /// only the changed components, and that table may be empty.
        /// </summary>
        public static DataSet GetChangedComponents(int fileid, string dwgFilePath)
        {
            #region

            try
            {
                DataSet changedComponents = null;
                if (!IsDWGFile(dwgFilePath) || !ShowProjectTab)
                {//检测外部组件？
                    return null;
                }

                var rootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(dwgFilePath);
                if (rootNode == null)
                {
                    return null;
                }
                string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;

                DataSet components = DataUtility.GetXrefReferences(fileid, dwgFilePath, prjNameDirectory);
                if (components != null)
                {
                    // Clone copies the schema without rows, so ImportRow below keeps every column
                    // of the original references.
                    changedComponents = components.Clone();
                    foreach (DataRow component in components.Tables[0].Rows)
                    {
                        string dwgComponentFilePath = component["CLocalFilePath"].ToString();
                        if (!File.Exists(dwgComponentFilePath))
                        {//文件不存在。
                            continue;
                        }

                        //不属于当前项目。
                        if (!dwgComponentFilePath.Contains($@"\{rootNode.Text}\"))
                        {
                            continue;
                        }

                        //文件没有发生变化。
                        if (!CheckLockFileChanged(dwgComponentFilePath))
                        {
                            continue;
                        }

                        changedComponents.Tables[0].ImportRow(component);
                    }
                }

                return changedComponents;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }

            #endregion 
        }

        /// <summary>
        /// With showConfirm false, changed components are uploaded without asking.
        /// </summary>
        internal static void CheckAndUploadComponents(BIMFile bimFile, int fileid, string dwgFilePath)
        {
            bool showConfirm = false;
            CheckAndUploadComponents(bimFile, fileid, dwgFilePath, ref showConfirm);
        }
        /// <summary>
        /// showConfirm is passed by ref. When it is true and the user answers anything but Yes, it
        /// is set to false and nothing is uploaded, which lets the caller see the refusal. A Yes
        /// leaves it true.
        /// </summary>
        internal static void CheckAndUploadComponents(BIMFile bimFile, int fileid, string dwgFilePath,ref bool showConfirm)
        {
            #region

            try
            {
                DataSet changedComponents = GetChangedComponents(fileid, dwgFilePath);

                //外部组件发生变化
                if (changedComponents != null && changedComponents.Tables[0].Rows.Count > 0)
                {
                    if (showConfirm)
                    {
                        var r = ShowQuestion("外部组件发生变化,是否需要 [上传] 外部组建文件?");
                        if (r != DialogResult.Yes)
                        {
                            showConfirm = false;
                            return;
                        }
                    }

                    foreach (DataRow component in changedComponents.Tables[0].Rows)
                    {
                        string error = null;
                        string dwgComponentFilePath = component["CLocalFilePath"].ToString();
                        // The per-file error text is discarded. Failures show up only as
                        // exceptions, which are logged below and not rethrown.
                        bimFile.UploadDwgFile(dwgComponentFilePath, ref error);
                    }
                }


            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            #endregion 
        }

        #endregion

        #region

        /// <summary>
        /// 获得任务ID。
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="nodetype"></param>
        /// <returns></returns>
        public static string GetTaskId(TreeNode treeNode, string nodetype)
        {
            // Climbs from the node through its parents. The first DesignNodeTag whose catalog node
            // type equals nodetype supplies its key value. Returns null if none is found.
            string fileid = null;
            for (; treeNode != null; treeNode = treeNode.Parent)
            {
                var nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (nodeTag != null && nodeTag.GetCatalogNodeType() == nodetype)
                {
                    fileid = nodeTag.GetKeyValue();
                    break;
                }
            }
            return fileid;
        }

        /// <summary>
        /// Handles two tag forms: a DesignNodeTag with a FileDataRow, or a bare DataRow whose
        /// DataType is "dbFile". Any other tag gives false.
        /// </summary>
        public static bool IsFileNode(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return false;
            }
            else if (treeNode.Tag is BIMDesignPanel.DesignNodeTag)
            {
                BIMDesignPanel.DesignNodeTag nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                return nodeTag.FileDataRow != null;
            }
            else if (treeNode.Tag is DataRow)
            {
                DataRow fileRow = treeNode.Tag as DataRow;
                return fileRow.Table.Columns.Contains("DataType") && fileRow["DataType"].ToString() == "dbFile";
            }

            return false;
        }

        /// <summary>
        /// Same two tag forms as IsFileNode, but tests for a catalog row or DataType "dbCatalog".
        /// </summary>
        public static bool IsCatalogNode(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return false;
            }
            else if (treeNode.Tag is BIMDesignPanel.DesignNodeTag)
            {
                BIMDesignPanel.DesignNodeTag nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                return nodeTag.CatalogDataRow != null;
            }
            else if (treeNode.Tag is DataRow)
            {
                DataRow catalogRow = treeNode.Tag as DataRow;
                return catalogRow.Table.Columns.Contains("DataType") && catalogRow["DataType"].ToString() == "dbCatalog";
            }

            return false;
        }

        /// <summary>
        /// 虚拟目录。
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        public static bool IsVirtualNode(TreeNode treeNode)
        {
            // A node is virtual only through its catalog row. That row comes from a DesignNodeTag
            // or is the tag itself, and its DataType must be "dbVirtualDirectory".
            DataRow catalogRow = null;
            if (treeNode == null)
            {
                return false;
            }
            else if (treeNode.Tag is BIMDesignPanel.DesignNodeTag)
            {
                var nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                catalogRow = nodeTag.CatalogDataRow;
            }
            else if (treeNode.Tag is DataRow)
            {
                catalogRow = treeNode.Tag as DataRow;
            }

            return catalogRow != null
                   && catalogRow.Table.Columns.Contains("DataType")
                   && catalogRow["DataType"].ToString() == "dbVirtualDirectory";
        }

        /// <summary>
        /// True when the node itself or any ancestor is a virtual directory.
        /// </summary>
        public static bool IsVirtualNodeSub(TreeNode treeNode)
        {
            for (; treeNode != null; treeNode = treeNode.Parent)
            {
                if (IsVirtualNode(treeNode))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region

        /// <summary>
        /// Cancelling the dialog returns an empty list. Only nodes whose download succeeded are
        /// returned.
        /// </summary>
        internal static List<TreeNode> ShowAndBatchUpdateFiles(BIMFile bimFile, List<TreeNode> batchUpdateFiles)
        {
            List<TreeNode> updatedFileNodes = new List<TreeNode>();
            using (FrmSelectFiles3 frm = new FrmSelectFiles3(batchUpdateFiles, "下载未打开文件"))
            {
                frm.Text = "下载更新文件";
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    List<TreeNode> files = frm.GetSelectedNodes();
                    foreach (TreeNode fileNode in files)
                    {
                        string localFilePath = BIMDesignPanel.Instance.GetFilePath(fileNode);
                        // The drawing is closed in the CAD application before downloading, so the
                        // local file can be replaced.
                        CadUtility.Close(localFilePath);
                        BIMDesignPanel.DesignNodeTag fileTag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;

                        int fileid = fileTag.GetFileID();
                        // The file id is passed by ref, so the download can change it. That
                        // changed value is not written back to the tag.
                        bool success = bimFile.DownloadDwgFile(localFilePath, ref fileid);

                        if (success)
                        {
                            updatedFileNodes.Add(fileNode);
                        }
                    }
                }
            }
            return updatedFileNodes;
        }
        #endregion 

        #region

        /// <summary>
        /// Climbs until a positive DataId is found, so a catalog with id 0 or below is skipped.
        /// Every node on the way up must carry a DesignNodeTag, or nodeTag.CatalogDataRow throws.
        /// Returns -1 when no ancestor qualifies.
        /// </summary>
        public static int FindCatalogID(TreeNode treeNode)
        {
            int catalogID = -1; //目录不允许放到根节点
            while (catalogID <= 0 && treeNode != null)
            {
                var nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (nodeTag.CatalogDataRow != null)
                {
                    catalogID = Convert.ToInt32(nodeTag.CatalogDataRow["DataId"]);
                }

                treeNode = treeNode.Parent;
            }

            return catalogID;
        }

        /// <summary>
        /// A null node, or a tag that is not a DesignNodeTag, counts as empty. Otherwise the tag's
        /// own flag decides.
        /// </summary>
        public static bool IsEmptyFileNode(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return true;
            }

            var nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (nodeTag == null)
            {
                return true;
            }

            return nodeTag.IsEmptyFileRow;
        }

        /// <summary>
        /// Same rules as IsEmptyFileNode, applied to the catalog flag.
        /// </summary>
        public static bool IsEmptyCatalogNode(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return true;
            }

            var nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (nodeTag == null)
            {
                return true;
            }

            return nodeTag.IsEmptyCatalogRow;
        }

        #endregion

        /// <summary>
        /// 修正项目目录变量。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="prjNameDirectory"></param>
        /// <returns></returns>
        public static string CheckPrjNameDirectory(string dwgFilePath, string prjNameDirectory)
        {
            #region

            var bimPrjPanel = BIMProjectPanel.Instance;
            // Only acts when the file lies outside prjNameDirectory. Otherwise, or without a
            // project panel, the input is returned unchanged.
            if (bimPrjPanel != null
                && !string.IsNullOrEmpty(dwgFilePath)
                && !string.IsNullOrEmpty(prjNameDirectory)
                && !dwgFilePath.StartsWith(prjNameDirectory, StringComparison.OrdinalIgnoreCase))
            {
                string localProjectDirectory = bimPrjPanel.PrjInitInfo.LocalDirectory;

                // Both paths must sit under the local project directory. The project directory is
                // then rebuilt from the file's first folder below it. Example: local "D:\Proj",
                // project "D:\Proj\A", file "D:\Proj\B\x.dwg" gives relative "B\x.dwg", so the
                // result is "D:\Proj\B".
                if (dwgFilePath.StartsWith(localProjectDirectory, StringComparison.OrdinalIgnoreCase)
                    && prjNameDirectory.StartsWith(localProjectDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    List<string> paths = DataUtility.Split(dwgFilePath.Substring(localProjectDirectory.Length).Trim(new char[] { '\\' }), '\\');
                    if (paths.Count > 0)
                    {
                        prjNameDirectory = Path.Combine(localProjectDirectory, paths[0]);
                    }
                }
            }

            #endregion
            return prjNameDirectory;
        }

        #region



        /// <summary>
        /// Only in shared-disk mode 2, and only for files under the local project directory, the
        /// file is moved onto prjNameDirectory. The +1 skips the separator. Example: local
        /// "C:\L\P", file "C:\L\P\a\b.dwg", project "S:\P" gives "S:\P\a\b.dwg".
        /// </summary>
        public static string CheckAndResetToPrjNameDirectoryPath(string dwgFilePath, string prjNameDirectory)
        {
            string newDwgFilePath= dwgFilePath;
            if (BIMHelper.IsShareDiskMode2)
            {//如果是共享磁盘 2
                string localProjectDirectory = BIMDesignPanel.Instance.LocalPrjNameDirectory;
                if (newDwgFilePath.StartsWith(localProjectDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    newDwgFilePath = Path.Combine(prjNameDirectory, newDwgFilePath.Substring(localProjectDirectory.Length + 1));
                }
            }
            return newDwgFilePath;
        }
         
        /// <summary>
        /// The reverse of CheckAndResetToPrjNameDirectoryPath. It moves a path under the panel's
        /// project directory onto its local copy, and only in shared-disk mode 2.
        /// </summary>
        public static string CheckAndResetToLocalPrjNameDirectoryPath(string dwgFilePath)
        {
            string newDwgFilePath = dwgFilePath;
            if (BIMHelper.IsShareDiskMode2)
            {//如果是共享磁盘 2
                string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
                string localProjectDirectory = BIMDesignPanel.Instance.LocalPrjNameDirectory;
                if (newDwgFilePath.StartsWith(prjNameDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    newDwgFilePath = Path.Combine(localProjectDirectory, newDwgFilePath.Substring(prjNameDirectory.Length + 1));
                }
            }
            return newDwgFilePath;
        }
        /// <summary>
        /// A positive id is returned unchanged. Zero or below is looked up from the file's FTP path
        /// within the current project.
        /// </summary>
        public static int CheckFileID(int fileid,string dwgFilePath)
        { 
            if (fileid <= 0)
            {
                string ftpPath = GetFtpPath(dwgFilePath);
                fileid = DataUtility.GetFileID(ftpPath, WebService.s_Proj_id);
            }
            return fileid;
        }
        #endregion 


        /// <summary>
        /// Maps a drawing-type code to its display label. Null, empty or "DW" gives the default
        /// label. Any unlisted code gives null, so callers must handle a null result.
        /// </summary>
        public static string GetDrawTypeText(string drawType)
        {
            if (string.IsNullOrEmpty(drawType) || drawType == "DW")
            {
                return "出图";
            }
            else if (drawType == "00")
            {
                return "通用";
            }
            else if (drawType == "建")
            {
                return "建筑";
            }
            else if (drawType == "结")
            {
                return "结构";
            }
            else if (drawType == "设备")
            {
                return "设备";
            }
            else if (drawType == "水")
            {
                return "给排水";
            }
            else if (drawType == "暖")
            {
                return "暖通";
            }
            else return null;
        }
        #endregion
    }
}
