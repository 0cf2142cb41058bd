/*
 * Static helpers that put an SOP selection grid into a host panel, read the user's choices back
 * from it, turn those choices into a new data entity, and route workflow-tree file nodes to CAD
 * actions. InitSOPVGrid adds an EZSopGridView to the panel, and every reader here (CheckSopValues,
 * the GetSOPValues overloads, GetSOPNames, GetSheetClassCode) treats panelSOP.Controls[0] as that
 * grid, so they must run on the same panel after it. CreateDataEntity packs its arguments into a
 * GlobalParams table and asks DataService to create the row, returning the new dataid. For
 * workflow files, GetSrcNodeInWfBox climbs to the root task node and resolves the flow type and
 * source tree node. UpdateWfTaskFiles turns that node and a list of file ids into an AutoCADKit
 * run inside UpdateWorkFileTreeNode.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using SYNEVAN.FenraDex.Forms;
using Newtonsoft.Json;

using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.CADExt;

using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        /// <summary>
        /// Builds and fills the SOP grid, applies the configured default check mode, shows or hides
        /// the panel, and returns the SOP row count plus the task row count. Controls.Add appends
        /// the grid, so the panel should have no children yet for the readers that use Controls[0]
        /// to find this grid.
        /// </summary>
        public static int InitSOPVGrid(string sopDataid, int catalogid, Control panelSOP, int taskid, bool autoSize,
           string mynodetype, bool sopMustChecked, string flow_dataid, bool throwOtherTaskEmpty, EventHandler doCheckChanged)
        {
            EZSopGridView ezsopGrid = new EZSopGridView();
            ezsopGrid.Dock = DockStyle.Fill;
            panelSOP.Controls.Add(ezsopGrid);
            ezsopGrid.ThrowOtherTaskEmpty = throwOtherTaskEmpty;
            if (doCheckChanged != null)
            {
                // The wrapper calls the caller's handler with the grid itself as sender and null
                // event args, whatever the grid's own event passes.
                ezsopGrid.CheckChanged += new EventHandler(delegate
                {
                    doCheckChanged(ezsopGrid, null);
                });
            }
            // SopCount and TasksCount are read below, so the rest of the method depends on
            // LoadData having run first.
            ezsopGrid.LoadData(sopDataid, catalogid, taskid, mynodetype, sopMustChecked, flow_dataid);

            // For example, 3 SOP rows and 1 task row give 4, which is also the return value.
            int checkCount = ezsopGrid.SopCount + ezsopGrid.TasksCount;
            if (ezsopGrid.SopCount > 0)
            {
                // "first" checks only the row at view handle 0, so it follows the grid's current
                // sort order, and "all" checks every row of the underlying table. Any other
                // setting leaves every row unchecked.
                string chkType = BIMConfig.GetBIMValue("wafer_sel_check_mode");
                if (chkType == "first")
                {
                    DataRow dr = ezsopGrid.SOPGridCtr.DevGridView.GetDataRow(0);
                    dr["c"] = 1;
                }
                else if (chkType == "all")
                {
                    foreach (DataRow dr in ezsopGrid.SOPGridCtr.DataSource.Tables[0].Rows)
                    {
                        dr["c"] = 1;
                    }
                }
                // Without this refresh the grid would not show the "c" values written straight
                // into the DataRows.
                ezsopGrid.SOPGridCtr.DevGridControl.RefreshDataSource();
                panelSOP.Show();
                panelSOP.Refresh();
            }
            else if (ezsopGrid.TasksCount > 0)
            {
                panelSOP.Show();
                panelSOP.Refresh();
            }
            else if (checkCount == 0)
            {//不用提交成果文件的任务
                // With no rows at all, the panel stays visible only when both the caller and the
                // configuration require an SOP. Otherwise it is hidden.
                if (sopMustChecked && BIMConfig.SopRequired)
                {
                    panelSOP.Show();
                }
                else
                {
                    // The panel is left as is when it sits on a FrmSelectSop or has no form.
                    Form fm = panelSOP.FindForm();
                    if (fm != null && !(fm is FrmSelectSop))
                    {
                        // The height is cut only while the panel is still visible, so a second
                        // call on an already hidden panel does not shrink the form again. For
                        // example, a 200 px panel takes 100 px off the form.
                        if (autoSize && panelSOP.Visible)
                        {
                            fm.Height = fm.Height - panelSOP.Height / 2;
                        }
                        panelSOP.Hide();
                    }
                }
            }
            // The first task row is checked no matter which SOP check mode is configured.
            if (ezsopGrid.TasksCount > 0)
            {
                DataRow dr = ezsopGrid.TaskGridCtr.DevGridView.GetDataRow(0);
                dr["c"] = 1;
            }

            // This only warns. The count is still returned and the panel state set above is kept.
            if (ezsopGrid.SopCount == 0 && BIMConfig.isSOPValueRequired)
            {
                ShowMessage("请至少选择一个SOP条目，若没对应的SOP条目，请联系项目经理检查项目数据！");
            }
            return checkCount;
        }

        /// <summary>
        /// Returns false after a warning when input is required but nothing is chosen, meaning no
        /// SOP values and no sheet class code. With isCheckDeps and at least one value, the result
        /// comes from DataUtility.CheckDepTasks, and in every other case it is true. A required
        /// panel that has only a sheet class code therefore passes.
        /// </summary>
        public static bool CheckSopValues(Control panelSOP, bool isRequired, bool isCheckDeps)
        {
            bool existsTaskGrid = false;
            // defaultEmpty is false here, so no placeholder entry is added and Count 0 really
            // means nothing is checked.
            List<string> sopValues = GetSOPValues(panelSOP, false);
            string sheetClassCode = GetSheetClassCode(panelSOP, out existsTaskGrid);
            if (isRequired && sopValues.Count == 0 && string.IsNullOrEmpty(sheetClassCode)) 
            {
                // The "/任务" part is added to the prompt only when the grid also holds a task grid.
                ShowMessage("请至少选择一个SOP条目" + (existsTaskGrid ? "/任务" : "") + "。若没对应的SOP条目，请联系项目经理检查项目数据！");
            }
            else if (isCheckDeps && sopValues.Count > 0)
            {
               return DataUtility.CheckDepTasks(sopValues);
            }
            else
            {
                return true;
            }
            // This line is reached only after the warning branch.
            return false;
        }

        /// <summary>
        /// The first child must be an EZSopGridView, because the cast result is used without a null
        /// check.
        /// </summary>
        public static List<string> GetSOPValues(Control panelSOP, bool defaultEmpty)
        {
            List<string> sopValues = new List<string>();
            if (panelSOP.Controls.Count > 0)
            {
                EZSopGridView ezSopGrid = (panelSOP.Controls[0] as EZSopGridView);
                sopValues = ezSopGrid.GetSOPValues(defaultEmpty);
            }
            // The placeholder is added only when nothing is selected and there is no sheet class
            // code, so the caller gets a single empty string instead of an empty list.
            if (defaultEmpty && sopValues.Count == 0)
            {
                string sheetClassCode = GetSheetClassCode(panelSOP);
                if (string.IsNullOrEmpty(sheetClassCode))
                    sopValues.Add(string.Empty);//如果不勾选专业子项,会产生空条目
            }
            return sopValues;
        }

        /// <summary>
        /// Returns null when the panel is empty or its first child is not an EZSopGridView, since
        /// this overload checks the cast.
        /// </summary>
        public static string GetSOPValues(Control panelSOP)
        {
            string result = null;
            if (panelSOP.Controls.Count > 0)
            {
                EZSopGridView ezSopGrid = (panelSOP.Controls[0] as EZSopGridView);
                if (ezSopGrid != null)
                {
                    result = ezSopGrid.GetSOPValues();
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as the string GetSOPValues overload, returning null under the same
        /// conditions.
        /// </summary>
        public static string GetSOPNames(Control panelSOP)
        {
            string result = null;
            if (panelSOP.Controls.Count > 0)
            {
                EZSopGridView ezSopGrid = (panelSOP.Controls[0] as EZSopGridView);
                if (ezSopGrid != null)
                {
                    result = ezSopGrid.GetSOPNames();
                }
            }
            return result;
        }

        /// <summary>
        /// Convenience form that drops the existsTaskGrid flag.
        /// </summary>
        public static string GetSheetClassCode(Control panelSOP)
        {
            bool existTaskGrid = false;
            return GetSheetClassCode(panelSOP, out existTaskGrid);
        }

        /// <summary>
        /// For an empty panel it returns null with existsTaskGrid false. Otherwise the first child
        /// must be an EZSopGridView, because the cast is not checked.
        /// </summary>
        public static string GetSheetClassCode(Control panelSOP, out bool existsTaskGrid)
        {
            existsTaskGrid = false;
            string sheetClassCode = null;
            if (panelSOP.Controls.Count > 0)
            {
                EZSopGridView ezSopGrid = (panelSOP.Controls[0] as EZSopGridView);
                existsTaskGrid = ezSopGrid.ExistsTaskGrid;
                sheetClassCode = ezSopGrid.GetSheetClassCode();
            }
            return sheetClassCode;
        }

        /// <summary>
        /// This overload and the ones that follow all forward to the full overload, filling the
        /// arguments they lack with null.
        /// </summary>
        public static string CreateDataEntity(string dataid,
           string SOPValue, int bimtaskid, int catalogid, string myNodeType, string sheetClassCode,string ez_moduleid,string ez_formid,string biztype, GlobalParams ext_globalParams)
        {
            return CreateDataEntity(dataid, SOPValue, bimtaskid, catalogid, myNodeType, sheetClassCode, null, null, null, ez_moduleid, ez_formid, biztype, ext_globalParams);
        }

        public static string CreateDataEntity(string dataid,
             string SOPValue, int bimtaskid, int catalogid, string myNodeType, string sheetClassCode, string ez_moduleid, string ez_formid, string biztype)
        {
            return CreateDataEntity(dataid, SOPValue, bimtaskid, catalogid, myNodeType, sheetClassCode, null, null, null, ez_moduleid, ez_formid, biztype, null);
        }

        /// <summary>
        /// bimMsgRecipients is passed as null here.
        /// </summary>
        public static string CreateDataEntity(string dataid,
            string SOPValue, int bimtaskid, int catalogid, string myNodeType, string sheetClassCode, string[] sealids, DataSet dsPropertys,
            string ez_moduleid, string ez_formid, string biztype, GlobalParams ext_globalParams)
        {
            return CreateDataEntity(dataid, SOPValue, bimtaskid, catalogid, myNodeType, sheetClassCode, sealids, null, dsPropertys, ez_moduleid, ez_formid, biztype, ext_globalParams);
        }

        /// <summary>
        /// dsPropertys and ext_globalParams are passed as null here.
        /// </summary>
        public static string CreateDataEntity(string dataid,
            string SOPValue, int bimtaskid, int catalogid, string myNodeType, string sheetClassCode, string[] sealids, string bimMsgRecipients,
            string ez_moduleid, string ez_formid, string biztype)
        {
            return CreateDataEntity(dataid, SOPValue, bimtaskid, catalogid, myNodeType, sheetClassCode, sealids, bimMsgRecipients, null, ez_moduleid, ez_formid, biztype, null);
        }

        /// <summary>
        /// Collects every value into one GlobalParams table, with the caller's ext_globalParams
        /// added last, and creates the row through DataService.CreateDataViewRow. Returns the new
        /// row's dataid, or null after showing the service error.
        /// </summary>
        public static string CreateDataEntity(string dataid,
            string SOPValue, int bimtaskid, int catalogid, string myNodeType, string sheetClassCode, string[] sealids, string bimMsgRecipients, DataSet dsPropertys,
            string ez_moduleid, string ez_formid, string biztype, GlobalParams ext_globalParams)
        {
            string fileDataId = null;
            string errText = null;
            GlobalParams globalParams = new GlobalParams();
            // Empty strings and non-positive ids become null. For example, bimtaskid 0 gives null
            // and 42 gives "42".
            globalParams.Add("a.sopvalues", string.IsNullOrEmpty(SOPValue) ? null : SOPValue);
            globalParams.Add("a.bimtaskid", bimtaskid > 0 ? bimtaskid.ToString() : null);
            globalParams.Add("a.catalogid", catalogid > 0 ? catalogid.ToString() : null);
            globalParams.Add("a.mynodetype", string.IsNullOrEmpty(myNodeType) ? null : myNodeType);
            globalParams.Add("a.a10", DataUtility.Join(sealids));
            globalParams.Add("a.a11", bimMsgRecipients);
            globalParams.Add("SheetClassCode", sheetClassCode);
            globalParams.Add("SheetClassCode", sheetClassCode, true);

            string tasksPath = DataUtility.GetGanttTaskPath(bimtaskid);

            // The gantt path is stored only when one is found, with its "Tm_Nm_" text rewritten to
            // "CL-".
            if (!string.IsNullOrEmpty(tasksPath))
            {
                tasksPath = tasksPath.Replace("Tm_Nm_", "CL-");
                globalParams.Add("a.gantt_path", tasksPath);
            }

            // These three keys are added with the third argument true, and only when the caller
            // supplied a value.
            if (!string.IsNullOrEmpty(ez_moduleid))
            {
                globalParams.Add("ez_moduleid", ez_moduleid, true);
            }
            if (!string.IsNullOrEmpty(ez_formid))
            {
                globalParams.Add("ez_formid", ez_formid, true);
            }
            if (!string.IsNullOrEmpty(biztype))
            {
                globalParams.Add("biztype", biztype, true);
            }
            
            // The current sub-project id is added only for entities that have no positive catalog
            // id.
            if (catalogid < 1 && !string.IsNullOrEmpty(WebService.s_sub_proj_id))
            {
                globalParams.Add("sub_proj_id", WebService.s_sub_proj_id, false);
            }

            // The first row for each colname wins and later duplicates are skipped. A non-empty
            // "name" column value replaces colvalue. For example, rows (x, "1", "") and (x, "2",
            // "") give x = "1", and (y, "3", "N") gives y = "N". Empty results are stored as null.
            if (dsPropertys != null && dsPropertys.Tables.Count > 0)
            {
                bool colNameExists = dsPropertys.Tables[0].Columns.Contains("name");
                Dictionary<string, string> tem_list = new Dictionary<string, string>();
                foreach (DataRow dr in dsPropertys.Tables[0].Rows)
                {
                    string key = dr["colname"].ToString();
                    string value = dr["colvalue"].ToString();
                    string colKey = colNameExists ? dr["name"].ToString() : null;
                    if (!string.IsNullOrEmpty(colKey))
                        value = colKey;
                    if (tem_list.ContainsKey(key))
                    {
                        continue;
                    }
                    tem_list[key] = value;
                }

                foreach (KeyValuePair<string, string> kvp in tem_list)
                {
                    globalParams.Add(kvp.Key, kvp.Value == string.Empty ? null : kvp.Value);
                }
            }

            if (ext_globalParams != null)
            {
                // Every caller row is added after the built-in keys, and the replace flag is set
                // only when isreplace is exactly "1".
                foreach (DataRow dr in ext_globalParams.Table.Rows)
                {
                    globalParams.Add(dr["colname"].ToString(), dr["colvalue"].ToString(), dr["isreplace"].ToString() == "1");
                }
            }

            DataSet ds = DataService.CreateDataViewRow(dataid, true, globalParams.Table, out errText);
            // A null DataSet is the failure signal, and errText carries the message that is shown.
            if (ds == null)
            {
                ShowMessage(errText);
                return null;
            }
            else
            {
                // This assumes a successful call returns at least one row in its first table.
                fileDataId = ds.Tables[0].Rows[0]["dataid"].ToString();
            }
            return fileDataId;
        }

        /// <summary>
        /// Returns the root of the tree that holds selNode, which is treated as the workflow task
        /// node. A file node three levels down climbs to level 0, and a root node returns itself.
        /// selNode must not be null.
        /// </summary>
        public static TreeNode GetWfTaskNode(TreeNode selNode)
        {
            TreeNode wfTaskNode = selNode.Parent == null ? selNode : selNode.Parent;
            while (wfTaskNode != null && wfTaskNode.Parent != null) wfTaskNode = wfTaskNode.Parent;
            return wfTaskNode;
        }

        /// <summary>
        /// The node's Tag must be a DesignNodeTag, because the cast result is used directly.
        /// </summary>
        public static string GetWorkItemID(TreeNode wfTaskNode)
        {
            DesignNodeTag wfTaskNodeTag = wfTaskNode.Tag as DesignNodeTag;
            return GetWorkItemID(wfTaskNodeTag.WFTaskDataRow).ToString();
        }

        /// <summary>
        /// Looks up the file dataid through BIMConfig.GetBIMValue with a subquery keyed on the
        /// task's work_sheet_code. Single quotes in the code are doubled, so "A'B" becomes "A''B"
        /// inside the literal.
        /// </summary>
        public static string GetWFFileDataID(TreeNode wfTaskNode)
        {
            string workItemKeyField = "work_sheet_code";
            DesignNodeTag wfTaskNodeTag = wfTaskNode.Tag as DesignNodeTag;
            string filter = string.Format("select dataid from col_business_data where sys_object_id in (select source_object_id from col_business_relation_data where b1='{0}')",
                wfTaskNodeTag.WFTaskDataRow[workItemKeyField].ToString().Replace("'", "''"));
            string fileDataId = BIMConfig.GetBIMValue(filter);
            return fileDataId;
        }

        /// <summary>
        /// Saves the open CAD file and uploads it if the lock-file check reports a change. It then
        /// picks the workflow kind from which flow-id list contains the item's
        /// col_business_data_dataid and runs a non-batch update limited to this one file.
        /// </summary>
        internal static void UpdateWfTaskFiles(BIMFile bimFile, string menuText, TreeNode workFileNode, DataRow workItemRow)
        {
            int wfFileType = 0;
            string errText = null;
            List<string> checkFileFlowDataids = new List<string>();
            List<string> coopFileFlowDataids = new List<string>();
            List<string> componentFileFlowDataids = new List<string>();
            checkFileFlowDataids.AddRange(DataUtility.GetCheckFileFlowDataIds());
            coopFileFlowDataids.AddRange(DataUtility.GetCoopFileFlowDataIds());
            componentFileFlowDataids.AddRange(DataUtility.GetComponentSetFlowDataIds());
            string filePath = BIMDesignPanel.Instance.GetFilePath(workFileNode);
            DesignNodeTag nodeTag = (workFileNode.Tag as DesignNodeTag);
            int fileid = nodeTag.GetFileID();
            // Saving before the change check and upload means the file on disk includes the
            // current edits.
            CadUtility.Save(filePath);
            if (CheckLockFileChanged(workFileNode))
            {
                // fileid is passed by ref, so an id returned by the upload replaces it in
                // fileidList below.
                bimFile.UploadDwgFile(filePath, ref fileid, ref errText);
            }
            string col_business_flow_dataid = workItemRow["col_business_data_dataid"].ToString();
            string flow_dataid = workItemRow["flow_dataid"].ToString();
            DataSet fileDs = DataUtility.GetProcessFiles(flow_dataid);
            List<int> fileidList = new List<int>() { fileid };
            // The first list that matches wins: check gives 1, coop gives 3, component gives 4.
            // With no match the type stays 0, and UpdateWorkFileTreeNode then sets up the kit but
            // runs no action.
            if (checkFileFlowDataids.Contains(col_business_flow_dataid))
            {
                wfFileType = 1;
            }
            else if (coopFileFlowDataids.Contains(col_business_flow_dataid))
            {
                wfFileType = 3;
            }
            else if (componentFileFlowDataids.Contains(col_business_flow_dataid))
            {
                wfFileType = 4;
            }
            UpdateWorkFileTreeNode(menuText, workFileNode, workItemRow, false, wfFileType, null, fileidList,false);
        }

        /// <summary>
        /// Configures an AutoCADKit for the node and task row, then runs one action chosen by
        /// wfFileType: 1 submit, 2 conditions, 3 bring-up (batch or single file), 4 component, 5
        /// sign sheet, 6 match plot. Any other value does nothing after setup. A null node returns
        /// at once.
        /// </summary>
        private static void UpdateWorkFileTreeNode(string menuText, TreeNode workFileNode, DataRow row, bool isbatch, int wfFileType,
            List<int> ignore_fileids, List<int> show_fileids, bool isAppend)
        {
            if (workFileNode == null)
            {
                return;
            }
            string sub_proj_id = row["sub_proj_id"].ToString();
            string sub_proj_name = row["sub_proj_name"].ToString();
            BIMDesignPanel.Instance.SetCommandClickTreeNode();
            DesignNodeTag nodeTag = (workFileNode.Tag as DesignNodeTag);
            AutoCADKit CadKit = new AutoCADKit();
            CadKit.FormTitle = "打开任务文件";
            CadKit.IsUpdateWfFile = true;
            CadKit.IsAppendWfFile = isAppend;
            // This assignment overrides the fixed title set just above, so the caller's menuText
            // is what the kit shows.
            CadKit.FormTitle = menuText;
            CadKit.CurrentNode = workFileNode;
            CadKit.WfTaskRow = row;
            CadKit.FileID = nodeTag.GetFileID();
            // Either list may be null, as UpdateWfTaskFiles passes one of them as null in batch
            // mode.
            CadKit.show_fileids = show_fileids;
            CadKit.ignore_fileids = ignore_fileids;
            CadKit.CatalogID = nodeTag.GetCatalogID();

            // The work item node is read when the kit completes, not when the delegate is made, so
            // the node current at that moment is refreshed.
            CadKit.Completed = delegate
            {
                TreeNode twfNode = EZWorkflowPanel.Instance.WorkItemNode;
                if (twfNode != null)
                {
                    BIMDesignPanel.Instance.ReflashNode(twfNode);
                }
            };

            if (wfFileType == 1) CadKit.DoSubmitEndProduct();
            else if (wfFileType == 2)
            {
                string filePath = BIMDesignPanel.Instance.GetFilePath(workFileNode);
                CadKit.DoOneKeyConditions(filePath);
            }
            else if (wfFileType == 3)
            {
                if (isbatch)
                {
                    CadKit.DoBatchBringup(true);
                }
                else
                {
                    string filePath = BIMDesignPanel.Instance.GetFilePath(workFileNode);
                    CadKit.DoOneKeyBringup(filePath);
                }
            }
            else if (wfFileType == 4)
            {
                CadKit.DoSubmitComponent();
            }
            else if (wfFileType == 5)
            {
                CadKit.DoSignSheetFile();
            }
            else if (wfFileType == 6)
            {
                CadKit.DoMatchPlotFiles();
            }
        }

        /// <summary>
        /// "servfilename" is preferred over "fileid". The result is null when the row has neither
        /// column.
        /// </summary>
        public static string GetWfTaskFileID(DataRow affixRow)
        {
            string fileID = null;
            if (affixRow.Table.Columns.Contains("servfilename"))
            {
                fileID = affixRow["servfilename"].ToString();
            }
            else if (affixRow.Table.Columns.Contains("fileid"))
            {
                fileID = affixRow["fileid"].ToString();
            }
            return fileID;
        }

        /// <summary>
        /// Only direct children are searched, with a case-insensitive text compare. The loop does
        /// not stop at the first match, so when several children match, the last one is returned.
        /// Returns null when none match.
        /// </summary>
        public static TreeNode GetTreeNode(TreeNodeCollection nodes, string text)
        {
            TreeNode treeNode = null;
            foreach (TreeNode child in nodes)
            {
                if (string.Equals(GetText(child), text, StringComparison.OrdinalIgnoreCase))
                {
                    treeNode = child;
                }
            }
            return treeNode;
        }

        /// <summary>
        /// Depth-first collection. A child whose tag has a WFFileDataRow is added and its subtree
        /// is not searched, while any other child is searched recursively. A null list is created
        /// first, so callers may pass null.
        /// </summary>
        public static void GetWFFileNodes(TreeNode selNode, ref List<TreeNode> wffiles)
        {
            if (wffiles == null)
            {
                wffiles = new List<TreeNode>();
            }
            foreach (TreeNode item in selNode.Nodes)
            {
                DesignNodeTag tag = item.Tag as DesignNodeTag;
                if (tag != null && tag.WFFileDataRow!=null)
                {
                    wffiles.Add(item);
                    continue;
                }
                GetWFFileNodes(item, ref wffiles);
            }
        }

        /// <summary>
        /// The checks run in order and the first true one wins: check 1, coop 3, component 4, sign
        /// sheet 5, match plot 6, otherwise 0. These numbers match the cases in
        /// UpdateWorkFileTreeNode.
        /// </summary>
        public static int GetFlowType(string dataid)
        {
            int type = 0;
            if (DataUtility.CheckIsCheckFlowDataID(dataid))
            {
                type = 1;
            }
            else if (DataUtility.CheckIsCoopFlowDataID(dataid))
            {
                type = 3;
            }
            else if (DataUtility.CheckIsComponentDataID(dataid))
            {
                type = 4;
            }
            else if (DataUtility.CheckIsSignSheetFileDataID(dataid))
            {
                type = 5;
            }
            else if (DataUtility.CheckIsMatchPlotDataID(dataid))
            {
                type = 6;
            }
            return type;
        }

        /// <summary>
        /// Overload that makes the full method load the data entity itself.
        /// </summary>
        public static TreeNode GetSrcNodeInWfBox(TreeNode selNode, ref bool isbatch, ref int wftype)
        {
            return GetSrcNodeInWfBox(selNode, ref isbatch, ref wftype, null);
        }

        /// <summary>
        /// Finds the design-tree node that holds the source of a workflow file or folder. It sets
        /// wftype, and sets isbatch for a folder or the whole task. dsDataEntity lets recursive
        /// calls reuse one loaded entity instead of reloading it.
        /// </summary>
        public static TreeNode GetSrcNodeInWfBox(TreeNode selNode, ref bool isbatch, ref int wftype, DataSet dsDataEntity)
        {
            string fullPath = null;
            TreeNode wfTaskNode = GetWfTaskNode(selNode);
            DesignNodeTag wfTaskNodeTag = wfTaskNode.Tag as DesignNodeTag;
            string workSheetCode = wfTaskNodeTag.WFTaskDataRow["work_sheet_code"].ToString();
            string flow_dataid = wfTaskNodeTag.WFTaskDataRow["flow_dataid"].ToString();
            if (dsDataEntity == null)
            {
                dsDataEntity = DataService.OpenDataEntity2(workSheetCode, flow_dataid);
            }
            if (dsDataEntity.Tables.Count == 0)
            {
                // Returns null when the entity has no tables, and callers must handle that null.
                ShowMessage("读取工序信息失败，请检查网络连接，刷新树结构！");
                return null;
            }

            wftype = GetFlowType(workSheetCode);

            DataTable filenameTable = dsDataEntity.Tables[0];
            // The entity's first table must have at least one row.
            string task_sub_proj_id = filenameTable.Rows[0]["sub_proj_id"].ToString();
            string prj_guid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
            string task_sub_proj_name = filenameTable.Columns.Contains("sub_proj_name") ? filenameTable.Rows[0]["sub_proj_name"].ToString() : DataUtility.GetProjectName(task_sub_proj_id);
            // A task from another project triggers a message and a project reload through
            // ProjectSelect. Resolution then continues against the reloaded tree.
            if (!string.Equals(task_sub_proj_id, prj_guid, StringComparison.OrdinalIgnoreCase))
            {
                ShowMessage("所属项目【" + task_sub_proj_name + "】与当前项目不同，正在自动重新加载项目" );
                ProjectSelect overProj = new ProjectSelect();
                overProj.ShowProject(task_sub_proj_id, task_sub_proj_name, null);
            }

            // Selecting the task node itself means batch mode: the answer is taken from the first
            // workflow file node found below it.
            if (selNode == wfTaskNode)
            {
                isbatch = true;
                List<TreeNode> wffiles = new List<TreeNode>();
                GetWFFileNodes(selNode, ref wffiles);
                if (wffiles.Count == 0)
                {
                    fullPath = "工序尚未初始化文件，可先复制相关文件！";
                }
                else
                {
                    bool tisbatch = false;
                    int twfType = 0;
                    TreeNode fnode = null;
                    // A file directly under the task node is resolved as a single file. A nested
                    // one is resolved through its parent folder, which goes down the batch path.
                    // Either way, the parent of the node found is returned.
                    if (wffiles[0].Parent == wfTaskNode)
                    {
                        fnode = GetSrcNodeInWfBox(wffiles[0], ref tisbatch, ref twfType, dsDataEntity);
                    }
                    else
                    {
                        fnode = GetSrcNodeInWfBox(wffiles[0].Parent, ref tisbatch, ref twfType, dsDataEntity);
                    }
                    if (fnode == null)
                    {
                        fullPath = "获取来源文件失败！！";
                    }
                    else
                    {
                        return fnode.Parent;
                    }
                }
            }
            else
            {
                DesignNodeTag nodetag = selNode.Tag as DesignNodeTag;
                if (nodetag == null)
                {
                    // A node with no tag is treated as a folder, so its first child's file row
                    // stands for it. The folder must therefore have at least one child.
                    nodetag = selNode.Nodes[0].Tag as DesignNodeTag;
                    isbatch = true;
                }
                else
                {
                    isbatch = false;
                }
                int fileid = DataUtility.GetLinkFileID(nodetag.WFFileDataRow);

                // For types 2, 3 and 4 the linked file id is mapped to the id it came from,
                // through GetFromFileID.
                if (wftype == 2 || wftype == 3 || wftype == 4)
                {
                    fileid = DataUtility.GetFromFileID(fileid);
                }
                fullPath = DataUtility.GetFileFullPath(fileid);
                if (isbatch)
                {
                    // In batch mode the folder is wanted, so "...\dir\a.dwg" becomes "...\dir"
                    // before the tree lookup.
                    fullPath = Path.GetDirectoryName(fullPath);
                }
            }
            TreeNode picNode = BIMDesignPanel.Instance.GetTreeNode(fullPath);
            return picNode;
        }

        /// <summary>
        /// Overload that runs in replace mode, with isAppendWfFiles false.
        /// </summary>
        internal static void UpdateWfTaskFiles(BIMFile bimFile, string formTitle, TreeNode tnode)
        {
            UpdateWfTaskFiles(bimFile, formTitle, tnode, false);
        }

        /// <summary>
        /// Resolves the source node and flow type for tnode, builds the file-id filter lists in
        /// batch mode, and hands everything to UpdateWorkFileTreeNode. Any exception is logged and
        /// not rethrown.
        /// </summary>
        internal static void UpdateWfTaskFiles(BIMFile bimFile, string formTitle, TreeNode tnode,bool isAppendWfFiles)
        {
            try
            {
                int st = 0;
                bool isBatch = false;
                if (tnode == null)
                {
                    return;
                }
                List<TreeNode> wffiles = new List<TreeNode>();
                TreeNode nfile = GetSrcNodeInWfBox(tnode, ref isBatch, ref st);
                TreeNode wfTaskNode = GetWfTaskNode(tnode);
                // Every node collected here has a non-null DesignNodeTag with a WFFileDataRow,
                // which the loop below relies on.
                GetWFFileNodes(wfTaskNode, ref wffiles);
                List<int> ignore_fileids = new List<int>();
                List<int> show_fileids = new List<int>();
                if (isBatch)
                {
                    foreach (TreeNode item in wffiles)
                    {
                        DesignNodeTag tag = item.Tag as DesignNodeTag;
                        // Only rows with a non-empty "fileids" column count. For flow types 2 to 4
                        // the id is mapped to its source id, as in GetSrcNodeInWfBox.
                        if (tag.WFFileDataRow.Table.Columns.Contains("fileids")&&tag.WFFileDataRow["fileids"].ToString().Length>0)
                        {
                            int fileid = Convert.ToInt32((tag.WFFileDataRow["fileids"]));
                            if (st == 2 || st == 3 || st == 4)
                            {
                                fileid = DataUtility.GetFromFileID(fileid);
                            }
                            ignore_fileids.Add(fileid);
                            show_fileids.Add(fileid);
                        }
                    }
                    // In append mode only the ignore list is kept and show becomes null. Otherwise
                    // only the show list is kept. For example, ids 5, 7 and 9 give either
                    // ignore=[5,7,9] or show=[5,7,9]. Outside batch mode both lists stay empty,
                    // not null.
                    if (isAppendWfFiles)
                    {
                        show_fileids.Clear();
                        show_fileids = null;
                    }
                    else
                    {
                        ignore_fileids.Clear();
                        ignore_fileids = null;
                    }
                }

                DesignNodeTag wfTaskTag = wfTaskNode.Tag as DesignNodeTag;

                // nfile is null when resolution failed, and UpdateWorkFileTreeNode then returns
                // without doing anything.
                UpdateWorkFileTreeNode(formTitle, nfile, wfTaskTag.WFTaskDataRow, isBatch, st, ignore_fileids, show_fileids, isAppendWfFiles);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Forwards to the two-argument overload with false.
        /// </summary>
        public static void InitDataGridView(DataGridView dgv)
        {
            InitDataGridView(dgv, false);
        }
    }
}
