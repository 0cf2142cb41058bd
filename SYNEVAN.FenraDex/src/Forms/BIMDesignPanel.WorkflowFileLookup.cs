/*
 * Maps workflow tree nodes to local file paths, records lookups from those paths back to nodes and
 * data rows, and opens workflow, check or design files in CAD through BIMOperator.
 * GetWfTaskFilePath builds a path with GetDirectoryPathForVer, moves an existing copy into the
 * directory of the file's own project when that differs from the login project, and registers the
 * path before returning it. The path lookups share m_dtFiles_Lock and lowercased keys; if the
 * exact path is not registered, the node and change-flag lookups also try the file's directory
 * with a trailing backslash. GetWfDataEntity caches work item datasets by key. The remaining
 * methods handle tree clicks, node refresh and finding tree nodes by file ID or by path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Reflection;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.CADExt.Forms;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.Properties;
using ACDB = Autodesk.AutoCAD.Interop.Common;
using ACAD = Autodesk.AutoCAD.Interop;
using acSysServ = Autodesk.AutoCAD.ApplicationServices;
using ICSharpCode.SharpZipLib.Zip;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel : UserControl
    {
        /// <summary>
        /// 获取工作项文件的实际要打开的文件ID。
        ///     通过该文件向上查找鉴名图，
        ///     如果存在鉴名图，返回鉴名图的ID，
        ///     否则返回文件本身的ID
        /// </summary>
        /// <param name="wfFileDataRow">工作项文件记录</param>
        /// <param name="workFileName">工作项文件名</param>
        /// <returns>工作项文件的实际打开文件ID</returns>
        public int GetWorkFileId(DataRow wfFileDataRow, ref string workFileName)
        {
            // The name starts as the workflow row's real name and is replaced only when the linked
            // file turns out to be an xref area file.
            workFileName = wfFileDataRow[DataUtility.FieldName_RealName].ToString();
            int fileId = DataUtility.GetLinkFileID(wfFileDataRow);
            DataRow fileRow = DataUtility.GetFileRow(fileId);
            // For an xref area file, the method climbs exactly one level to the father record and
            // returns that record's ID and real name instead of the linked file's.
            if (IsXrefAreaFile(fileRow[DataUtility.FieldName_FileType].ToString()))
            {
                fileId = Convert.ToInt32(fileRow[DataUtility.FieldName_FatherID]);
                fileRow = DataUtility.GetFileRow(fileId);
                workFileName = fileRow[DataUtility.FieldName_RealName].ToString();
            }
            return fileId;
        }

        /// <summary>
        /// 根据设计成果文件，打开相应鉴别图
        /// </summary>
        private void WfFileNode_RevCheck_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripItem toolstripItem = sender as ToolStripItem;
                TreeView fileTree = this.GetSourceTreeView(sender);
                TreeNode fileNode = fileTree.SelectedNode;
                DesignNodeTag designTag = fileNode.Tag as DesignNodeTag;

                TreeNode wfTaskTreeNode = BIMHelper.GetWfTaskNode(fileNode);
                DesignNodeTag wfTaskTag = wfTaskTreeNode.Tag as DesignNodeTag;

                int workFileId;
                string workFileName = fileNode.Text;
                // workFileName starts as the node text, but GetWorkFileId always overwrites it
                // from the data rows before it is used below.
                workFileId = GetWorkFileId(designTag.WFFileDataRow, ref workFileName);

                //获取鉴定图文件路径
                bool isFirstOpen = false;
                // An empty path means the download produced nothing to open, so the handler stops
                // without a message.
                string checkfile = DownloadWfTaskFile(fileNode, out isFirstOpen);
                if (string.IsNullOrEmpty(checkfile))
                {
                    return;
                }
                
                int CaseID = 0;
                int worktaskID = wfTaskTag.GetWorkItemID();
                List<string> listBimPoints = new List<string>();
                bool IsDeignWfTask = BIMHelper.IsDeignWfTask(wfTaskTag.WFTaskDataRow);
                // listBimPoints collects the affix IDs. CaseID becomes worktaskID only when rows
                // are found, so both checks below stop the open when the query returned nothing.
                List<DataRow> listBim = GetAffixRows(workFileId, workFileName, IsDeignWfTask, listBimPoints, worktaskID, out CaseID);
                if (CaseID == 0)
                {
                    return;
                }

                if (listBim == null || listBim.Count == 0)
                {
                    return;
                }
                
                // The operator opens the downloaded check file in Static mode under the resolved
                // work file ID, which is the father ID for xref area files.
                BIMOperator culturalOper = new BIMOperator(workFileId, checkfile, BIMOpenMode.Static);
                culturalOper.CheckTextStyle = true;
                culturalOper.AfterOpen += delegate(object o, BIMOperator.CallBackEventArgs kevent)
                {
                    try
                    {
                    }
                    catch (System.Exception ex)
                    {
                        BIMHelper.ShowMessage(ex.Message);
                    }
                };
                // Open is called after the AfterOpen handler is attached, so the handler runs when
                // the file finishes opening.
                culturalOper.Open();
            }
            catch (System.Exception ex)
            {
                // Any failure from the steps above is logged and then shown with the prefixed
                // message.
                Log.Write(ex);
                BIMHelper.ShowMessage("打开成果鉴定图失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 取文件在工作项中最近一次校审的附件记录，附件ID收入 affixIds；caseID 为这些记录所属的工作项，没有记录时为0。
        /// </summary>
        private List<DataRow> GetAffixRows(int fileId, string fileName, bool isDesignTask, List<string> affixIds, int workItemId, out int caseID)
        {
            // caseID is reset first so that every early return reports 0.
            caseID = 0;
            List<DataRow> rows = new List<DataRow>();
            DataSet ds = DataUtility.GetLastCheckWfAffixIds1(workItemId, fileId, fileName);
            // A null dataset or one without tables gives an empty list and leaves caseID at 0.
            if (ds == null || ds.Tables.Count == 0) return rows;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                rows.Add(row);
                // Each row adds one entry read as a string from the "affixid" column, and
                // duplicates are kept. Entries are appended to the caller's list, which is not
                // cleared first.
                affixIds.Add(DataTableUtility.GetColumnStringValue(row, "affixid"));
            }
            // Example: three rows for workItemId 57 set caseID to 57, while zero rows leave it at
            // 0.
            if (rows.Count > 0) caseID = workItemId;
            return rows;
        }

        /// <summary>
        /// Builds a BIMFile from the lock menu item's text and hands it, with the selected node of
        /// the source tree, to BIMHelper.UpdateWfTaskFiles.
        /// </summary>
        private void WfFileNode_SetNode_Click(object sender, EventArgs e)
        {
            TreeNode fileNode = this.GetSourceTreeView(sender).SelectedNode;
            BIMFile currentBimFile = new BIMFile(DesignLockMenuItem.Text);
            BIMHelper.UpdateWfTaskFiles(currentBimFile, DesignLockMenuItem.Text, fileNode);
        }

        /// <summary>
        /// 根据相对路径获取工作项对应的任务ID
        /// </summary>
        /// <param name="wfTaskFilePath">工作项本地文件路径</param>
        /// <param name="wfInstanceID">获取工作流实例ID</param>
        /// <returns>工作项ID</returns>
        public int GetWfTaskFileWorkItemID(string wfTaskFilePath, out int wfInstanceID)
        {
            // The path is expected to look like <local project>\<folder>\<instance>_<work
            // item>\...; any other shape returns 0 with wfInstanceID left at 0.
            wfInstanceID = 0;
            string localProjPath = LocalProjectDirectoryPath;
            // Only the length is compared here; the first localProjPath.Length characters are then
            // dropped as the project prefix.
            if (wfTaskFilePath.Length < localProjPath.Length)
            {
                return 0;
            }
            // Example: with project path "D:\P" and file "D:\P\Flow\12_345\a.dwg", the relative
            // path is "Flow\12_345\a.dwg". Here names[1] is "12_345", so wfInstanceID becomes 12
            // and the method returns 345.
            string relativePath = wfTaskFilePath.Substring(localProjPath.Length).Trim('\\');
            string[] names = relativePath.Split('\\');
            if (names.Length < 2)
            {
                return 0;
            }
            // The second segment must split into exactly two parts, so "12_345_6" returns 0.
            // Non-numeric parts make Convert.ToInt32 throw.
            string[] wf = names[1].Split('_');
            if (wf.Length==2)
            {
                wfInstanceID= Convert.ToInt32(wf[0]);
                return Convert.ToInt32(wf[1]);              
            }
            return 0;
        }

        /// <summary>
        /// Builds the local path of one version of a workflow file. The work file ID is inserted
        /// before the extension, so "plan.dwg" with ID 88 becomes "plan_88.dwg".
        /// </summary>
        private string GetDirectoryPathForVer(string localProjPath, DataRow wfTaskRow, DataRow wfFileRow)
        {
            string importFileName = wfFileRow[DataUtility.FieldName_RealName].ToString();
            string wfID = BIMHelper.GetWfTaskFileID(wfFileRow);
            string extension = Path.GetExtension(importFileName);
            
            int importFileWF_ID = BIMHelper.GetWorkItemID(wfTaskRow);
            string prj_id_task = null;
            string versionFileName = Path.GetFileNameWithoutExtension(importFileName) + "_" + wfID + extension;

            // The preferred layout is <project>\<panel>_<task node>\<work item>\<user name>, so
            // each user gets a separate copy of the same task's files.
            string wfFolderName = BIMProjectPanel.s_WorkflowPanelName + "_" + BIMHelper.CheckDirectoryName(wfTaskRow[WfTaskNodeField].ToString());
            string wfTaskPath = Path.Combine(localProjPath, wfFolderName);
            wfTaskPath = Path.Combine(wfTaskPath, importFileWF_ID.ToString());
            //加上当前登录用户名，保证两个人不会操作相同的文件
            wfTaskPath = Path.Combine(wfTaskPath, WebService.s_UserName);

            // The per-user directory is used only if it already exists; otherwise a flat folder
            // named <panel>_<LB key>_<work item> under the project is used. Neither directory is
            // created here.
            if (Directory.Exists(wfTaskPath))
            {
                prj_id_task = wfTaskPath;
            }
            else
            {
                prj_id_task = Path.Combine(localProjPath,
                    BIMProjectPanel.s_WorkflowPanelName + "_" + wfTaskRow[BIMHelper.LB_KEY].ToString() + "_" + importFileWF_ID.ToString());
            }
            string realDocFilePath = Path.Combine(prj_id_task, versionFileName);

            string designFilePath = realDocFilePath;

            // For extensions other than ShouDongXingExtName, the file name gets a "_<panel>_"
            // prefix. An unprefixed copy left from the older naming is moved once to the prefixed
            // name, by copy then delete, but only when the prefixed file does not exist yet.
            if (!extension.Equals(BIMHelper.ShouDongXingExtName, StringComparison.OrdinalIgnoreCase))
            {
                designFilePath = Path.Combine(prj_id_task, "_" + BIMProjectPanel.s_WorkflowPanelName + "_" + versionFileName);

                // Errors during this move are swallowed, so the prefixed path is returned whether
                // or not the move succeeded.
                try
                {
                    if (File.Exists(realDocFilePath) && !File.Exists(designFilePath))
                    {
                        FileService.CopyFile(realDocFilePath, designFilePath, true);
                        FileService.DeleteFile(realDocFilePath);
                    }
                }
                catch
                {
                }
            }
            return designFilePath;
        }
        /// <summary>
        /// Resolves the local path of a workflow file node, moves an existing copy into the right
        /// project directory if needed, and registers the path for reverse lookup.
        /// </summary>
        internal string GetWfTaskFilePath(TreeNode fileNode)
        {
            string localProjPath = LocalProjectDirectoryPath;

            DesignNodeTag wfNodeTag = BIMHelper.GetWfTaskNode(fileNode).Tag as DesignNodeTag;

            DataRow wfTaskRow = wfNodeTag.WFTaskDataRow;
            DataRow wfFileRow = (fileNode.Tag as DesignNodeTag).WFFileDataRow;

            string fileProjectID = BIMHelper.GetProjectID(wfFileRow);
            // A null login project is compared as an empty string, so a file row with a project ID
            // never matches it.
            string currentProjectID = WebService.s_Proj_id == null ? "" : WebService.s_Proj_id;

            string filePath = GetDirectoryPathForVer(localProjPath, wfTaskRow, wfFileRow);

            string retfilePath = filePath;


            // When the file belongs to another project, its path is rebuilt under that project's
            // directory, named from the project code and name.
            if (!string.Equals(fileProjectID, currentProjectID))
            {
                bool before_project_50 = true;
                string projectName = DataUtility.GetProjectName(fileProjectID);
                string projectCode = DataUtility.GetProjectCode(fileProjectID);

                string filePath_in_old_project = GetDirectoryPathForVer(GetLocalPrjNameDirectory(projectCode, projectName), wfTaskRow, wfFileRow);

                // If the task row has no old project name, a copy may sit in a directory named
                // from the project code and project ID. That copy is moved to the code-and-name
                // directory when it exists and the target does not.
                string prj_id_task_old = BIMHelper.GetProjectName_old(wfTaskRow);
                if (string.IsNullOrEmpty(prj_id_task_old))
                {
                    string filePath_in_old_bad_project = GetDirectoryPathForVer(GetLocalPrjNameDirectory(projectCode, fileProjectID), wfTaskRow, wfFileRow);
                    if (File.Exists(filePath_in_old_bad_project) && !File.Exists(filePath_in_old_project))
                    {
                        // Clearing the flag records that this move just happened, so the move from
                        // the login project's path below is skipped.
                        before_project_50 = false;

                        FileService.CopyFile(filePath_in_old_bad_project, filePath_in_old_project);
                        FileService.DeleteFile(filePath_in_old_bad_project);
                    }
                }

                if (before_project_50)
                {
                    // Otherwise, a copy at the login-project path is moved into the file's own
                    // project, again only when the target does not exist yet.
                    if (File.Exists(filePath) && !File.Exists(filePath_in_old_project))
                    {
                        FileService.CopyFile(filePath, filePath_in_old_project);
                        FileService.DeleteFile(filePath);
                    }
                }
                // In the cross-project case the file's own project path is returned whether or not
                // any copy was found or moved.
                retfilePath = filePath_in_old_project;
            }
            // The path is registered to the node under the shared lock. For a zip file, the inner
            // DWG path is registered as well, so a lookup from either path finds the same node.
            lock (m_dtFiles_Lock)
            {
                SetWfFileInfo(retfilePath, fileNode);
                if (Path.GetExtension(retfilePath).Equals(BIMHelper.FileExtension_zip, StringComparison.OrdinalIgnoreCase))
                {
                    string zip_item = BIMHelper.GetZipDwgFilePath(retfilePath);
                    if(!string.IsNullOrEmpty(zip_item))
                    {
                        SetWfFileInfo(zip_item, fileNode);
                    }
                }
            }
            // The registered path is the one before CheckFileFullPath runs; only the returned
            // value is normalized.
            return BIMHelper.CheckFileFullPath(retfilePath);
        }

        /// <summary>
        /// Keys are lowercased, so writers and readers match paths regardless of case. Null or
        /// empty paths are ignored, and a later call overwrites an earlier flag.
        /// </summary>
        public void SetWfFileChanged(string filePath, bool eChecked)
        {
            lock (m_dtFiles_Lock)
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                string wffilepath = filePath.ToLower();
                m_NodeCanOpenDict[wffilepath] = eChecked;
            }
        }
        /// <summary>
        /// Registers the tree node for a path; an entry already stored for the same lowercased path
        /// is replaced.
        /// </summary>
        public void SetWfFileInfo(string filePath, TreeNode fileNode)
        {
            lock (m_dtFiles_Lock)
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                string wffilepath = filePath.ToLower();
                m_dtTreeNodes[wffilepath] = fileNode;
            }
        }

        /// <summary>
        /// Stores the file row and task row under the same key in two maps. GetWfFileRow and
        /// GetWfTaskRow fall back to these only when no tree node is registered for the path.
        /// </summary>
        public void SetWfFileInfo(string filePath, DataRow fileRow, DataRow taskRow)
        {
            lock (m_dtFiles_Lock)
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                string wffilepath = filePath.ToLower();
                m_dtProcessFields[wffilepath] = fileRow;
                m_dtFilesPermission[wffilepath] = taskRow;
            }
        }

        /// <summary>
        /// The exact path is checked first, then its directory with a trailing backslash, so a flag
        /// set for a folder covers the files directly inside it. Example: "c:\w\a.dwg" checks
        /// "c:\w\a.dwg" and then "c:\w\". Unknown paths give false.
        /// </summary>
        public bool GetWfFileChanged(string wffilepath)
        {
            lock (m_dtFiles_Lock)
            {
                if (string.IsNullOrEmpty(wffilepath))
                {
                    return false;
                }
                string wffpnew = wffilepath.ToLower();
                string wffpold = Path.GetDirectoryName(wffpnew) + "\\";
                if (m_NodeCanOpenDict.ContainsKey(wffpnew))
                {
                    return m_NodeCanOpenDict[wffpnew];
                }
                if (m_NodeCanOpenDict.ContainsKey(wffpold))
                {
                    return m_NodeCanOpenDict[wffpold];
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the same exact-then-directory fallback as GetWfFileChanged and returns null when
        /// neither key is registered.
        /// </summary>
        public TreeNode GetWfFileNode(string wffilepath)
        {
            lock (m_dtFiles_Lock)
            {
                TreeNode wffilenode = null;
                if (string.IsNullOrEmpty(wffilepath))
                {
                    return null;
                }
                string wffpnew = wffilepath.ToLower();
                string wffpold = Path.GetDirectoryName(wffpnew) + "\\";
                if (m_dtTreeNodes.ContainsKey(wffpnew))
                {
                    wffilenode = m_dtTreeNodes[wffpnew];
                }
                else if (m_dtTreeNodes.ContainsKey(wffpold))
                {
                    wffilenode = m_dtTreeNodes[wffpold];
                }
                return wffilenode;
            }
        }
        public TreeNode GetWfTaskNode(string wffilepath)
        {
            lock (m_dtFiles_Lock)
            {
                // GetWfFileNode takes the same lock again on this thread, which a C# lock allows.
                TreeNode wffilenode = GetWfFileNode(wffilepath);
                return wffilenode == null ? null : BIMHelper.GetWfTaskNode(wffilenode); ;
            }
        }

        /// <summary>
        /// A registered tree node's row takes precedence. The row map is only used as a fallback,
        /// and only for the exact lowercased path, without the directory fallback.
        /// </summary>
        public DataRow GetWfFileRow(string wffilepath)
        {
            lock (m_dtFiles_Lock)
            {
                TreeNode wffilenode = GetWfFileNode(wffilepath);
                if (wffilenode == null)
                {
                    wffilepath = wffilepath.ToLower();
                    return m_dtProcessFields.ContainsKey(wffilepath) ? m_dtProcessFields[wffilepath] : null;
                }
                return (wffilenode.Tag as DesignNodeTag).WFFileDataRow;
            }
        }
        /// <summary>
        /// Mirrors GetWfFileRow: the task node's row comes first, then m_dtFilesPermission for the
        /// exact lowercased path.
        /// </summary>
        public DataRow GetWfTaskRow(string wffilepath)
        {
            lock (m_dtFiles_Lock)
            {
                TreeNode wftasknode = GetWfTaskNode(wffilepath);
                if (wftasknode == null)
                {
                    wffilepath = wffilepath.ToLower();
                    return m_dtFilesPermission.ContainsKey(wffilepath) ? m_dtFilesPermission[wffilepath] : null;
                }
                return (wftasknode.Tag as DesignNodeTag).WFTaskDataRow;
            }
        }
 
        /// <summary>
        /// Returns the bound file ID and version for a workflow file, or the history base fields
        /// for history files. An empty field leaves -1, but non-numeric text gives 0, because
        /// int.TryParse writes 0 when it fails.
        /// </summary>
        public int GetWfFileLinkFileID(string wffilepath,out string fileName, out int fileVersionNo)
        {
            int fileid = -1;
            fileName = null;
            fileVersionNo = -1;
            DataRow wffileDataRow = GetWfFileRow(wffilepath);
            if (SYNEVAN.FenraDex.CADExt.ECheckPoint.CheckIsHistoryFile(wffilepath))
            {
                fileName = wffileDataRow[DataUtility.FieldName_RealName].ToString();
                string his_fileid = wffileDataRow[YjhData_Workfile.HisBaseFieldName1].ToString();
                if (!string.IsNullOrEmpty(his_fileid))
                {
                    int.TryParse(his_fileid, out fileid);
                }
                his_fileid = wffileDataRow[YjhData_Workfile.HisBaseFieldName2].ToString();
                if (!string.IsNullOrEmpty(his_fileid))
                {
                    int.TryParse(his_fileid, out fileVersionNo);
                }
                return fileid;
            }

            fileName = wffileDataRow[DataUtility.FieldName_RealName].ToString();
            string fileid2 = wffileDataRow[YjhData_Workfile.FieldName_BindFile].ToString();
            if (!string.IsNullOrEmpty(fileid2))
            {
                int.TryParse(fileid2, out fileid);
            }

            fileid2 = wffileDataRow[YjhData_Workfile.FieldName_BindFileVer].ToString();
            if (!string.IsNullOrEmpty(fileid2))
            {
                int.TryParse(fileid2, out fileVersionNo);
            }
            return fileid;
        }

        public DataSet GetWfDataEntity(TreeNode fileNode)
        {
            TreeNode wftasknode = BIMHelper.GetWfTaskNode(fileNode);
            DataRow wfTaskRow = (wftasknode.Tag as DesignNodeTag).WFTaskDataRow;
            // The work item row is taken from the node's task ancestor and resolved through the
            // cached overload below.
            DataSet wfentity = GetWfDataEntity(wfTaskRow);
            return wfentity;
        }
        public DataSet GetWfDataEntity(string wffilepath)
        {
            DataRow wfTaskRow = GetWfTaskRow(wffilepath);
            return GetWfDataEntity(wfTaskRow);
        }

        /// <summary>
        /// Datasets are cached by the work item's primary key in m_dtFilesAll. Only results whose
        /// first table has rows are cached, so empty results are fetched again on each call. A null
        /// row gives null.
        /// </summary>
        public DataSet GetWfDataEntity(DataRow taskRow)
        {
            lock (m_dtFiles_Lock)
            {
                if (taskRow != null)
                {
                    string wfEntityName = taskRow[YjhData_Workitem.FieldName_Entity].ToString();
                    string wfEntityKey = taskRow[YjhData_Workitem.PrimaryKeyName].ToString();
                    if (!m_dtFilesAll.ContainsKey(wfEntityKey))
                    {
                        DataSet fileDetail = DataService.OpenDataEntity2(wfEntityName, wfEntityKey);
                        if (fileDetail!=null && fileDetail.Tables[0].Rows.Count > 0)
                        {
                            m_dtFilesAll[wfEntityKey] = fileDetail;
                        }
                    }
                    if(m_dtFilesAll.ContainsKey(wfEntityKey))
                    {
                        return m_dtFilesAll[wfEntityKey];
                    }
                }
                return null;
            }
        }

        public DataSet GetAllECheckPoints(string dwgFilePath, int checkfileid, string checkfilename)
        {
            DataSet dsWf = null;
            string prj_id = null;
            BIMDesignPanel dp = Instance;
            // The project (subject) ID comes from the first row of the work item entity. If no
            // entity is found, a null project ID is passed to the service.
            dsWf = dp.GetWfDataEntity(dwgFilePath);
            if (dsWf != null && dsWf.Tables[0].Rows.Count > 0)
            {
                prj_id = dsWf.Tables[0].Rows[0][YjhData_Workitem.FieldName_SubjID].ToString();
            }

            string fltstatus = CheckPointHistoryFilterType.Field5;
            // The requested columns are 24 names joined by commas: the ID, the deleted flag and 22
            // check point fields. The status filter is Field5.
            string fieldname = DataUtility.FieldName_ID + "," + DataUtility.FieldName_IsDeleted + "," + CheckPointTableFieldName.Field1 + "," + CheckPointTableFieldName.Field2 + "," + CheckPointTableFieldName.Field3 + ","
                + CheckPointTableFieldName.Field4 + "," + CheckPointTableFieldName.Field5 + "," + CheckPointTableFieldName.Field6 + "," + CheckPointTableFieldName.Field7 + "," + CheckPointTableFieldName.Field8 + ","
                + CheckPointTableFieldName.Field15 + "," + CheckPointTableFieldName.Field16 + "," + CheckPointTableFieldName.Field17 + "," + CheckPointTableFieldName.Field37 + "," + CheckPointTableFieldName.Field38 + ","
                + CheckPointTableFieldName.Field39 + "," + CheckPointTableFieldName.Field40 + "," + CheckPointTableFieldName.Field52 + "," + CheckPointTableFieldName.Field53 + "," + CheckPointTableFieldName.Field54 + ","
                + CheckPointTableFieldName.Field55 + "," + CheckPointTableFieldName.Field59 + "," + CheckPointTableFieldName.Field60 + "," + CheckPointTableFieldName.Field61;
            return CheckService.GetAllECheckPoints(prj_id, checkfileid, checkfilename, fieldname, fltstatus);
        }

        /// <summary>
        /// Merges the check points of several submits into one dataset, and returns null when no
        /// call returned any table.
        /// </summary>
        public DataSet GetAllECheckPoints(List<int> submitids)
        {
            DataSet dsAllResult = null;
            string fieldname = DataUtility.FieldName_ID + "," + DataUtility.FieldName_IsDeleted + "," + CheckPointTableFieldName.Field1 + "," + CheckPointTableFieldName.Field2 + "," + CheckPointTableFieldName.Field3 + ","
             + CheckPointTableFieldName.Field4 + "," + CheckPointTableFieldName.Field5 + "," + CheckPointTableFieldName.Field6 + "," + CheckPointTableFieldName.Field7 + "," + CheckPointTableFieldName.Field8 + ","
             + CheckPointTableFieldName.Field15 + "," + CheckPointTableFieldName.Field16 + "," + CheckPointTableFieldName.Field17 + "," + CheckPointTableFieldName.Field37 + "," + CheckPointTableFieldName.Field38 + ","
             + CheckPointTableFieldName.Field39 + "," + CheckPointTableFieldName.Field40 + "," + CheckPointTableFieldName.Field52 + "," + CheckPointTableFieldName.Field53 + "," + CheckPointTableFieldName.Field54 + ","
             + CheckPointTableFieldName.Field55 + "," + CheckPointTableFieldName.Field59 + "," + CheckPointTableFieldName.Field60 + "," + CheckPointTableFieldName.Field61;

            List<int> lstSubmitid = new List<int>();
            foreach (int submitid in submitids)
            {
                // Duplicate submit IDs are skipped, so [4, 4, 7] queries only 4 and 7.
                if(lstSubmitid.Contains(submitid))
                {
                    continue;
                }
                lstSubmitid.Add(submitid);
                DataSet dsEsumitCheck = CheckService.GetAllECheckPoints(submitid, fieldname);
                if (dsEsumitCheck != null && dsEsumitCheck.Tables.Count > 0)
                {
                    // The first dataset with tables becomes the result even if it is empty. It is
                    // replaced by a later non-empty one while still empty, and otherwise the later
                    // rows are merged into its first table, ignoring extra columns.
                    if (dsAllResult == null)
                    {
                        dsAllResult = dsEsumitCheck;
                    }
                    else if (dsEsumitCheck.Tables[0].Rows.Count > 0)
                    {
                        if (dsAllResult.Tables[0].Rows.Count == 0)
                        {
                            dsAllResult = dsEsumitCheck;
                        }
                        else
                        {
                            dsAllResult.Tables[0].Merge(dsEsumitCheck.Tables[0], false, MissingSchemaAction.Ignore);
                        }
                    }
                }
            }
            // AcceptChanges marks the merged rows as unchanged, so callers see no pending row
            // states.
            if (dsAllResult != null)
                dsAllResult.AcceptChanges();
            return dsAllResult;

        }

        internal void ShowWorkflowFile(TreeNode fileNode)
        {
            // A handle of 0 means the drawing is opened without zooming to any entity.
            ShowWorkflowFile(fileNode, 0, null);
        }

        internal void ShowWorkflowFile(TreeNode fileNode, MethodInvoker callback)
        {
            ShowWorkflowFile(fileNode, 0, callback);
        }

        /// <summary>
        /// Opens a workflow file node. Design tasks go to ShowWfDesignFile, after a project prompt
        /// when none is selected. Other tasks download a check file and open it in Static mode.
        /// </summary>
        private void ShowWorkflowFile(TreeNode fileNode, long locateToHandle, MethodInvoker callback)
        {
            try
            {
                if (!BIMConfig.CheckAndInitPath(true))
                {
                    return;
                }

                DesignNodeTag designTag = fileNode.Tag as DesignNodeTag;
                DataRow affixRow = designTag.WFFileDataRow;
                if (affixRow == null)
                    return;

                int fileId = DataUtility.GetLinkFileID(affixRow);
                string fileid = BIMHelper.GetWfTaskFileID(affixRow);

                DesignNodeTag wfTaskTag = BIMHelper.GetWfTaskNode(fileNode).Tag as DesignNodeTag;
                DataRow taskRow = wfTaskTag.WFTaskDataRow;
                bool isDeignWfTask = BIMHelper.IsDeignWfTask(taskRow);
                string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
                string prjid = BIMHelper.GetProjectID(affixRow);
                if (isDeignWfTask && string.IsNullOrEmpty(WebService.s_Proj_id))
                {
                    // For design tasks opened with no login project, CheckAndShowProject must
                    // succeed for the file's project before anything is opened.
                    if (!CheckAndShowProject(prjid))
                    {
                        return;
                    }
                }
                if (isDeignWfTask)
                {
                    ShowWfDesignFile(fileNode, true, true);
                    return;
                }

                bool isFirstOpen = false;

                string extName = Path.GetExtension(fileNode.Text);
                //获取鉴定图文件路径
                string checkfile = DownloadWfTaskFile(fileNode, out isFirstOpen);
                if (string.IsNullOrEmpty(checkfile))
                {
                    return;
                }

                BIMOperator culturalOper = new BIMOperator(fileId, checkfile, BIMOpenMode.Static);
                culturalOper.CheckTextStyle = true;
                // After the open, the view zooms to the given handle if it is positive, and then
                // the callback runs. Errors here are shown but do not reach the outer handler.
                culturalOper.AfterOpen += delegate(object o, BIMOperator.CallBackEventArgs kevent)
                {
                    try
                    {
                        if (locateToHandle > 0)
                        {
                            CadUtility.ZoomHandle(checkfile, locateToHandle);
                        }
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        BIMHelper.ShowMessage(ex.Message);
                    }
                };
                culturalOper.Open();
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("打开文件失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Asks the data service whether the current user manages the given workflow instance. A
        /// missing dataset, table or row counts as true; otherwise the answer is true only when the
        /// first cell is "1".
        /// </summary>
        private bool CheckIsReviseLeader(int wfInstanceId)
        {
            string strUserid = WebService.s_UserID;
            ParameterBuilder prspem = new ParameterBuilder();
            prspem.AddParameter("userid", (object)strUserid);
            prspem.AddParameter("wfinstid", (object)wfInstanceId);
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "yjh_rg_IsReportManager", prspem))
            {
                if(ds==null)
                    return true;
                if (ds.Tables.Count == 0)
                    return true;
                if (ds.Tables[0].Rows.Count == 0)
                    return true;
                return ds.Tables[0].Rows[0][0].ToString() == "1";
            }
        }

        /// <summary>
        /// Locks through LockCadFile with both flags false; GetLatestVersion below uses the same
        /// call with the third flag true.
        /// </summary>
        internal void LockFile(BIMFile bimFile, TreeNode fileNode)
        {
            SYNEVAN.FenraDex.Commands.LockFile lockFile = new SYNEVAN.FenraDex.Commands.LockFile();
            lockFile.LockCadFile(bimFile, fileNode, false, false);
        }
        internal void UnlockFile(BIMFile bimFile, TreeNode fileNode)
        {
            SYNEVAN.FenraDex.Commands.UnlockFile comm = new SYNEVAN.FenraDex.Commands.UnlockFile();
            comm.UnlockCadFile(bimFile, fileNode, false);
        }

        internal void GetLatestVersion(BIMFile bimFile, TreeNode fileNode, bool showMsgBox)
        {
            SYNEVAN.FenraDex.Commands.LockFile lockFile = new SYNEVAN.FenraDex.Commands.LockFile();
            lockFile.LockCadFile(bimFile, fileNode, true, showMsgBox);
        }


        /// <summary>
        /// Records the current login project against the lowercased path, replacing any earlier
        /// entry.
        /// </summary>
        public void SetFileProjID(string filepath)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                // The project map is guarded by this, not m_dtFiles_Lock, so its lock is separate from the
                // path maps.
                lock (this)
                {
                    m_dtFiles[filepath.ToLower()] = WebService.s_Proj_id;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty path or a path that was never recorded.
        /// </summary>
        public string GetFileProjID(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return null;
            }
            lock (this)
            {
                string path = filepath.ToLower();
                return m_dtFiles.ContainsKey(path) ? m_dtFiles[path] : null;
            }
        }
        public static void SetOpenFile(string fileFullName)
        {
        }
        /// <summary>
        /// Ignored while any file is opening. Catalog nodes do nothing, user archive area files are
        /// skipped, repository files open through BIMOperator, and workflow file nodes go to
        /// ShowWorkflowFile.
        /// </summary>
        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                if (CadUtility.OpeningCount > 0)
                {
                    return;
                }
                ProjectMenu.s_CurrentClickTime = DateTime.Now;

                DesignNodeTag designNodeTag = e.Node.Tag as DesignNodeTag;
                CheckShareDiskNodeEmptyRows(e.Node.Parent, false);
                if (designNodeTag.CatalogDataRow != null)
                {
                    //目录不用处理
                }
                else if (designNodeTag.FileDataRow != null)
                {
                    if (designNodeTag.IsUserArcArea)
                    {
                        return;
                    }

                    int fileId = designNodeTag.GetFileID();
                    int fileVerNo = designNodeTag.GetFileVersionNo();
                    string filePath = GetDirectoryPath(e.Node);
                    bool isInWorkArea = IsWorkAreaFile(filePath);
                    // A node counts as locked by the current user only when it is locked and its
                    // locker equals the logged-in user ID.
                    bool isLockedByMyself = designNodeTag.IsLocked() && designNodeTag.GetLocker() == WebService.s_UserID;

                    BIMFile bimFile = new BIMFile(toolStripMenuItem2.Text);

                    BIMOperator oper = new BIMOperator(fileId, filePath);
                    oper.FileNode = e.Node;
                    oper.FileRow = designNodeTag.FileDataRow;
                    oper.CheckTextStyle = true;
                    SetFileProjID(filePath);
                    if (isInWorkArea)
                    {
                        SetOpenFile(filePath);
                    }
                    // The update check runs only in local disk mode, for work area files that
                    // exist locally and are not locked by someone else. The local version is read
                    // through the "-name.txt" file next to the drawing.
                    if (isInWorkArea && (isLockedByMyself || !designNodeTag.IsLocked()) && File.Exists(filePath) && BIMHelper.IsLocalDiskMode)
                    {
                        int localVerNo = -1;
                        string nameFilePath = filePath + "-name.txt";
                        
                        bool isLatest = BIMHelper.CheckIsLatestVersion(fileId, nameFilePath, ref localVerNo, false);
                        // The prompt appears only when a local version is known (above 0) and is
                        // not the latest. Yes fetches the latest without a message box.
                        if (localVerNo > 0 && !isLatest)
                        {
                            DialogResult dr = BIMHelper.ShowQuestion(string.Format("文件【{0}】有新版本可以更新。", e.Node.Text));
                            if (dr == DialogResult.Yes)
                            {
                                GetLatestVersion(bimFile, e.Node, false);
                            }
                        }
                    }

                    // The file opens whether or not the user took the update.
                    oper.Open();
                }
                else if (designNodeTag.WFFileDataRow != null)
                {
                    ShowWorkflowFile(e.Node);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("打开文件失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Stores the refresh type in m_ReflashType and then rebuilds the root through
        /// UpdateRootNode.
        /// </summary>
        public void ReflashProjectTree(string reflashType)
        {
            m_ReflashType = reflashType;
            ReflashProjectTree();
        }
        public void ReflashProjectTree()
        {
            UpdateRootNode(null, EventArgs.Empty);
        }
        
        public void CreateDirectory(string dirPath)
        {
            BIMHelper.CreateDirectory(dirPath);
        }
        
        /// <summary>
        /// Finds the node without loading unexpanded branches, refreshes it if found, and only logs
        /// errors.
        /// </summary>
        public void ReflashFileNode(string treeNodePath)
        {
            try
            {
                TreeNode tagNode = GetTreeNodeByPath(treeNodePath, false);
                if(tagNode!=null)
                {
                    BIMDesignPanel.Instance.ReflashFileNode(tagNode);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Returns true for nodes without a DesignNodeTag, and false for non-file nodes or for
        /// nodes removed because the file is gone.
        /// </summary>
        public bool ReflashFileNode(TreeNode fileNode)
        {
            string strLatestFtpPath = null;
            DesignNodeTag designNodeTag = fileNode.Tag as DesignNodeTag;
            if (designNodeTag == null)
                return true;
            if (designNodeTag.FileDataRow == null)
            {
                return false;
            }
            int fileID = designNodeTag.GetFileID();
            bool bfileInDb = true;
            DataUtility.ReflashFileDataRow(fileID, designNodeTag.FileDataRow, out bfileInDb, ref strLatestFtpPath);
#region 文件不在数据库中则移除
            // In local disk mode, a file no longer in the database is reported and its node is
            // removed from the tree.
            if (BIMHelper.IsLocalDiskMode && ! bfileInDb)
            {
                BIMHelper.ShowMessage(string.Format("文件‘{0}’并不存在", fileNode.Text));
                fileNode.Remove();
                return false;
            }
#endregion

            // State and color are recomputed from the refreshed file row.
            BIMHelper.SetFileNodeState(fileNode);
            BIMHelper.SetFileNodeColor(fileNode);
            return true;
        }

        public TreeNode GetTreeNodeByFileID(int fileID)
        {
            return GetTreeNodeByFileID(null, fileID);
        }

        /// <summary>
        /// A depth-first search from the given node, or from the catalog root when it is null. File
        /// nodes are compared by ID and never descended into, other nodes are searched recursively,
        /// nodes without a tag are skipped, and the first match wins.
        /// </summary>
        public TreeNode GetTreeNodeByFileID(TreeNode parentNode, int fileID)
        {
            int id = -1;
            TreeNode retnode = null;
            TreeNodeCollection nodes = parentNode == null ? CatalogTreeView.Nodes : parentNode.Nodes;
            foreach (TreeNode childNode in nodes)
            {
                if (childNode.Tag == null)
                {
                    continue;
                }
                DesignNodeTag tag = childNode.Tag as DesignNodeTag;
                if (tag.FileDataRow != null)
                {
                    id = Convert.ToInt32(tag.FileDataRow[BIMHelper.fieldname_id]);
                    if (id == fileID)
                    {
                        retnode = childNode;
                        break;
                    }
                }
                else
                {
                    retnode = GetTreeNodeByFileID(childNode, fileID);
                    if (retnode != null)
                    {
                        break;
                    }
                }
            }
            return retnode;
        }

        public TreeNode GetTreeNodeByPath(string path)
        {
            return GetTreeNodeByPath(path, false);
        }
        public TreeNode GetTreeNodeByPath(string path,bool loadWhileNull)
        {
            TreeNode retnode = null;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // The local path is turned into a tree path by GetFtpPath before the segments are
            // matched.
            string treePath = GetFtpPath(path);
            GetTreeNodeByPath(null, treePath, loadWhileNull, ref retnode);
            return retnode;
        }

        /// <summary>
        /// In project-tab mode the path is split on backslashes and matched level by level by node
        /// text, so "A\B\c.dwg" walks three levels. A missing segment leaves tagNode unchanged.
        /// </summary>
        public void GetTreeNodeByPath(TreeNode parentNode, string path, bool loadWhileNull, ref TreeNode tagNode)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (BIMHelper.ShowProjectTab)
            {
                char c = '\\';
                string catagoryName = null;
                TreeNode childNode = parentNode;

                TreeNodeCollection childs = null; ;
                path = BIMHelper.CheckFileFullPath(path.Trim(c));
                string[] names = path.Split(c);
                for (int i = 0; i < names.Length; i++)
                {
                    catagoryName = names[i];

                    // With loadWhileNull, a node that has not been expanded is refreshed before
                    // its children are searched; the root collection is searched as it is.
                    if (loadWhileNull && childNode != null)
                    {
                        bool hasLoaded = WasBeenExpand(childNode);
                        if (!hasLoaded)
                        {
                            ReflashNode(childNode, false);
                        }
                    }
                    childs = childNode == null ? CatalogTreeView.Nodes : childNode.Nodes;
                    childNode = GetTrueNodeByText(childs, catagoryName);
                    if (childNode == null)
                    {
                        return;
                    }
                }
                tagNode = childNode;
            }
            else if (BIMHelper.IsShareDiskMode)
            {
                tagNode = GetShareDiskFileNode(path);
            }
        }
    }
}
