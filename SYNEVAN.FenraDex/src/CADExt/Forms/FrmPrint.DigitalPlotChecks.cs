/*
 * Private helpers of the print form that prepare a digital plot: they start the property update
 * for one DWG, narrow the checked plot rows, resolve paper and plotter ids, name PLT files, gather
 * rows to save as, and check that the selected drawings share one set of plot parameters.
 * m_currDefinitionData is shared state: GetCheckedItems and ValidateDigitalPlotArgs read it
 * through filters, and GeneratePltFileName writes into it before BIMHelper.CreatePLTFileName reads
 * it. OpenOneLayerDwg checks igl before and after an update. It sets igk on some calls and passes
 * it in on others, so a call with a non-zero signatureMethod uses the igk left by an earlier call.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Publishing;
using Autodesk.AutoCAD.Runtime;
using DevExpress.XtraEditors;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.Model;
using Exception = System.Exception;
using Path = System.IO.Path;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmPrint : BaseForm
    {
        #region Private Function

        /// <summary>
        /// Starts the property update for one DWG through a DwgProperties object and then returns
        /// !igl. It returns false when igl is already set, when BIMInteractiveForceWholeProject is
        /// not "true", or when no branch applies. Branches are tried in this order: a tree node
        /// found by name or file id; a digital plot; the top signature menu with signAndCad; a file
        /// outside the current project with customProject. isUserCancel is written only when an
        /// update actually runs.
        /// </summary>
        private bool OpenOneLayerDwg(string fileName, DataSet pSet, string projectDwgName, int signatureMethod, int fileId, int modifySignatureUser, bool isSignType, string change_Log, ref bool isUserCancel)
        {
            // igl is read before any work; when it is set, no update starts and isUserCancel is
            // left unchanged.
            if (igl)
            {
                return false;
            }

            var bimInteractiveForceWholeProject = BIMConfig.GetBIMValue("BIMInteractiveForceWholeProject");
            // The comparison is exact and case-sensitive, so any other value, including "True",
            // skips every branch and ends at the final return false.
            if (bimInteractiveForceWholeProject == "true")
            {
                // 获取文件树节点
                var fileNode = nameNodes.ContainsKey(fileName) ? nameNodes[fileName] : null;

                // The file-id lookup is only a fallback, used for files of the current project
                // when the lookup by name misses.
                if (fileNode == null && BIMHelper.IsCurrProjectFile)
                {
                    fileNode = bimPanel.GetTreeNodeByFileID(fileId);
                }

                if (fileNode != null)
                {               
                    var prop = CreateDwgProperties(modifySignatureUser, change_Log, isSignType, pSet);

                    // With signatureMethod 0 the update starts with true, and its
                    // BatchUpdateDwgBlock_Properties result is stored in igk. Any other method
                    // passes the stored igk in instead and leaves it unchanged.
                    if (signatureMethod == 0)
                    {
                        prop.StartUpdate(fileNode, true);
                        igk = prop.BatchUpdateDwgBlock_Properties;
                    }
                    else
                    {
                        prop.StartUpdate(fileNode, igk);
                    }

                    isUserCancel = prop.IsUserCancelPrint;

                    // The return value is computed after StartUpdate, so it uses igl as it stands
                    // at that point, not the value checked on entry.
                    return !igl;
                }
                else
                {
                    // Reached only when no tree node was found; inside this branch igk is always
                    // overwritten with the batch-update result, whatever signatureMethod is.
                    if (IsDigitalPlot)
                    {
                        var propD = CreateDwgProperties(modifySignatureUser, change_Log, isSignType, pSet);

                        propD.StartUpdate(iha, ModuleID, fileName);
                        igk = propD.BatchUpdateDwgBlock_Properties;

                        isUserCancel = propD.IsUserCancelPrint;

                        return !igl;
                    }

                    var bimInteractiveToType = BIMConfig.GetBIMValue("BIMInteractiveToType");

                    // 顶部菜单（签名）、自由工程文件发布
                    if (IsTopSignatureMenu && bimInteractiveToType == "signAndCad")
                    {
                        var propS = CreateDwgProperties(modifySignatureUser, change_Log, isSignType, pSet);

                        propS.StartUpdate(m_currDefinitionData, fileName);
                        igk = propS.BatchUpdateDwgBlock_Properties;

                        isUserCancel = propS.IsUserCancelPrint;

                        return !igl;
                    }
                    else if (BIMHelper.IsCurrProjectFile == false && bimInteractiveToType == "customProject")
                    {
                        var proj_id = WebService.s_Proj_id;
                        // With no stored project id the user is asked to pick one. If that pick
                        // returns null, proj_id stays empty and the method falls through to return
                        // false.
                        if (string.IsNullOrEmpty(WebService.s_Proj_id))
                        {
                            var row = BIMHelper.SelectProject2(false);
                            if (row != null)
                            {
                                WebService.s_Proj_id = proj_id = BIMHelper.GetProjectID(row);
                            }
                        }
                        else
                        {
                            var proj_name = DataUtility.GetProjectName(proj_id);
                            // Example: a projectDwgName of "A" against a project name of "a"
                            // counts as a match, so no prompt appears; "A" against "B" asks
                            // whether to switch to the current project.
                            if (string.Equals(projectDwgName, proj_name, StringComparison.OrdinalIgnoreCase) == false)
                            {
                                var dr = MessageBox.Show(string.Format("该版本所属工程名称为<{0}>,当前项目工程名称为<{1}>,是否需要用当前项目工程名称创建出图任务?", projectDwgName, proj_name), "工程名称不一致", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                // Answering No keeps the stored project id. Picking a project also
                                // overwrites WebService.s_Proj_id, so later calls compare names
                                // against the newly picked project.
                                if (dr == DialogResult.Yes)
                                {
                                    var row = BIMHelper.SelectProject2(false);
                                    if (row != null)
                                    {
                                        // Here the id is read straight from the Proj_id column,
                                        // while the first branch gets it through
                                        // BIMHelper.GetProjectID.
                                        WebService.s_Proj_id = proj_id = row["Proj_id"].ToString();
                                    }
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(proj_id) == false)
                        {
                            var prop = CreateDwgProperties(modifySignatureUser, change_Log, isSignType, pSet);

                            if (signatureMethod == 0)
                            {
                                prop.StartUpdate(proj_id, true, fileId, fileName);
                                igk = prop.BatchUpdateDwgBlock_Properties;
                            }
                            else
                            {
                                prop.StartUpdate(fileId, fileName, igk);
                            }

                            isUserCancel = prop.IsUserCancelPrint;

                            return !igl;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the rows of m_currDefinitionData whose CMatId matches any row of dataSet, using
        /// a single filter such as "CMatId = 3 Or CMatId = 7". CMatId values are written without
        /// quotes, so the filter expects numeric ids.
        /// </summary>
        private DataRow[] GetCheckedItems(DataSet dataSet)
        {
            var builder = new StringBuilder();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                if (builder.Length > 0)
                {
                    builder.Append(" Or ");
                }

                builder.Append(string.Format("CMatId = {0}", row["CMatId"]));
            }

            // When dataSet has no rows the filter is empty, and DataTable.Select with an empty
            // filter returns every row of m_currDefinitionData.
            return m_currDefinitionData.Tables[0].Select(builder.ToString());
        }

        /// <summary>
        /// Both outputs start at 0 and stay 0 when the first table of dataSet has no rows.
        /// </summary>
        private void GetPaperInfo(string cMatId, DataSet dataSet, out int paperId, out int plotter_id)
        {
            paperId = 0;
            plotter_id = 0;

            if (dataSet.Tables[0].Rows.Count == 0)
            {
                return;
            }

            // When no row is marked Is_Current=1, the first row's ids are returned as stored.
            // Otherwise the ids come from ResolveFileIds and are written back, with is_custom,
            // into every row, so dataSet is changed in place.
            DataRow[] rows = dataSet.Tables[0].Select("Is_Current=1");
            if (rows.Length == 0)
            {
                var row = dataSet.Tables[0].Rows[0];
                paperId = Convert.ToInt32(row["Paper_id"]);
                plotter_id = Convert.ToInt32(row["Plotter_id"]);
            }
            else
            {
                int is_custom = 0;
                ResolveFileIds(cMatId, ref plotter_id, ref paperId, ref is_custom);
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    row["Paper_id"] = paperId;
                    row["Plotter_id"] = plotter_id;
                    row["is_custom"] = is_custom;
                }
            }
        }

        /// <param name="row">一个施工图的信息（即列头PlotArguments）</param>
        /// <param name="baseFileName">施工图底图的文件名</param>
        private string GeneratePltFileName(DataRow row, string baseFileName)
        {
            // All four columns are read with ToString, so a DBNull value becomes an empty string
            // instead of throwing.
            var fileNumber = row["FileNumber"].ToString();
            var cMatCode = row["CMatCode"].ToString();
            var verNumber = row["VerNumber"].ToString();
            var sheetCode = row["SheetCode"].ToString();

            // The base file name is stored on the m_currDefinitionData row whose IPlotName equals VerNumber. This
            // happens before m_currDefinitionData is passed to CreatePLTFileName.
            if (string.IsNullOrEmpty(baseFileName) == false)
            {
                // Only the first matching row receives the file name. When no row matches, the
                // name is not stored anywhere before CreatePLTFileName runs.
                DataRow[] rows_ = m_currDefinitionData.Tables[0].Select(String.Format("IPlotName='{0}'", verNumber));
                if (rows_.Length > 0)
                {
                    rows_[0]["fileName"] = baseFileName;
                }
            }

            string fileName = BIMHelper.CreatePLTFileName(m_currDefinitionData, cMatCode, fileNumber, verNumber, sheetCode);
            return fileName;
        }

        /// <summary>
        /// 获取另存文件记录集合
        /// </summary>
        /// <param name="rows">已选出的行（即数据格里面做了标记）</param>
        /// <param name="dataSet">记录集合</param>
        private DataSet GetSaveAsDataSet(DataRow[] rows, DataSet dataSet)
        {
            // Clone copies the table structure without rows, so the new set holds only the rows
            // that the loop imports.
            DataSet newSet = dataSet.Clone();
            DataRow[] selectedRows = rows;
            var importedDependIds = new HashSet<long>();
            for (int a = 0; a < selectedRows.Length; a++)
            {
                var selectedRow = selectedRows[a];
                // Example: selected rows with Depend_id 5, 5 and 8 import the whole group 5, skip
                // the second 5 because the HashSet already holds it, and then import group 8.
                long depend_id = Convert.ToInt64(selectedRow["Depend_id"]);
                if (!importedDependIds.Add(depend_id))
                {
                    continue;
                }

                // All rows sharing a selected row's Depend_id are copied. Each Depend_id group is
                // imported once, even when several selected rows share it.
                DataRow[] baseRows = dataSet.Tables[0].Select("Depend_id = " + depend_id.ToString());
                for (int i = 0; i < baseRows.Length; i++)
                {
                    DataRow importRow = baseRows[i];
                    newSet.Tables[0].ImportRow(importRow);
                }
            }

            return newSet;
        }

        /// <summary>
        /// Returns false after showing a message when the rows span more than one distinct hz,
        /// code, ext or dwg_type value. Otherwise it returns true, with drawingRow set to the first
        /// task-info row, or left null when there is none.
        /// </summary>
        private bool ValidateDigitalPlotArgs(DataSet dataSet, out DataRow drawingRow)
        {
            drawingRow = null;
            List<string> hz_list = new List<string>();
            List<string> code_list = new List<string>();
            List<string> ext_list = new List<string>();
            List<string> dwgVer_list = new List<string>();

            // Each row is matched to m_currDefinitionData by IPlotName. Only non-empty hz, code, ext and dwg_type
            // values are collected, each list keeping distinct values only.
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                DataRow[] plotArgs = m_currDefinitionData.Tables[0].Select(string.Format("IPlotName='{0}'", row["IPlotName"]));
                if (plotArgs.Length > 0)
                {
                    if (plotArgs[0]["hz"].ToString().Length > 0)
                    {
                        if (!hz_list.Contains(plotArgs[0]["hz"].ToString()))
                        {
                            hz_list.Add(plotArgs[0]["hz"].ToString());
                        }
                    }
                }

                plotArgs = m_currDefinitionData.Tables[0].Select(string.Format("IPlotName='{0}'", row["IPlotName"]));
                if (plotArgs.Length > 0)
                {
                    if (plotArgs[0]["code"].ToString().Length > 0)
                    {
                        if (!code_list.Contains(plotArgs[0]["code"].ToString()))
                        {
                            code_list.Add(plotArgs[0]["code"].ToString());
                        }
                    }
                }

                plotArgs = m_currDefinitionData.Tables[0].Select(string.Format("IPlotName='{0}'", row["IPlotName"]));
                if (plotArgs.Length > 0)
                {
                    if (plotArgs[0]["ext"].ToString().Length > 0)
                    {
                        if (!ext_list.Contains(plotArgs[0]["ext"].ToString()))
                        {
                            ext_list.Add(plotArgs[0]["ext"].ToString());
                        }
                    }
                }

                plotArgs = m_currDefinitionData.Tables[0].Select(string.Format("IPlotName='{0}'", row["IPlotName"]));
                if (plotArgs.Length > 0)
                {
                    if (plotArgs[0]["dwg_type"].ToString().Length > 0)
                    {
                        if (!dwgVer_list.Contains(plotArgs[0]["dwg_type"].ToString()))
                        {
                            dwgVer_list.Add(plotArgs[0]["dwg_type"].ToString());
                        }
                    }
                }
            }           

            // Example: rows with hz "1:100" and "1:50" give an hz_list count of 2 and fail. A row
            // with an empty hz beside one with "1:100" passes, because empty values are never
            // collected.
            if (hz_list.Count >= 2 || code_list.Count >= 2 || ext_list.Count >= 2 || dwgVer_list.Count >= 2)
            {
                BIMHelper.ShowMessage("发布图纸有除图幅外，图号/工号/参数，出图比例不同的图纸，未能创建发布任务！");

                return false;
            }

            // A list left empty sends a null parameter, so a query still runs for rows that lack a
            // value.
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("@hz", hz_list.Count > 0 ? hz_list[0] : null);
            builder.AddParameter("@code", code_list.Count > 0 ? code_list[0] : null);
            builder.AddParameter("@ext", ext_list.Count > 0 ? ext_list[0] : null);
            builder.AddParameter("@dwg_type", dwgVer_list.Count > 0 ? dwgVer_list[0] : null);

            DataSet planTaskInfo = DataUtility.GetDigitalPlotTaskInfo(builder);
            // A null result or an empty first table is not treated as an error; the method still
            // returns true, with drawingRow null.
            if (planTaskInfo != null && planTaskInfo.Tables[0].Rows.Count > 0)
            {
                drawingRow = planTaskInfo.Tables[0].Rows[0];
            }

            return true;
        }

        /// <summary>
        /// Counts the media check boxes that are both visible and enabled, whether or not they are
        /// checked.
        /// </summary>
        private int GetValidItems()
        {
            var total = 0;
            // Every control in gbMedia must be a CheckBox, because the loop's cast throws on any other
            // control type.
            foreach (CheckBox checkBox in gbMedia.Controls)
            {
                if (checkBox.Visible && checkBox.Enabled)
                {
                    total++;
                }
            }

            return total;
        }

        #endregion
    }
}
