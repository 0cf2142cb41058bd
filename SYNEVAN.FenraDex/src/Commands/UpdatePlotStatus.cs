/*
 * Manages the plot status of each drawing block inside a DWG file, where status 1, 2 and 3 are
 * labelled stored, sent for countersign and deleted. Run checks the selected tree node and then
 * opens the update form. LoadPlotStatus opens the drawing if needed, reads its blocks through
 * AutoCADKit and fills a grid DataView built on the CreateEmptyData schema, taking each block's
 * saved status from DataUtility.GetPlotStatus through GetDrawingStatus. Grid rows carry their
 * dwgFilePath, so DeletePlotStatus and GetPlotStatusRows can clear or collect one file's rows
 * before a reload. CreatePlotStatusDic has to run before GetDrawingStatus, because the default
 * status is read from the first entry of the combo column. Further static helpers sort rows or
 * database records into lists by status, set and collect the grid's validDraw flags, and update a
 * file's draw type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using static SYNEVAN.FenraDex.Forms.BIMDesignPanel;

namespace SYNEVAN.FenraDex.Commands
{
    public class UpdatePlotStatus : BaseCommand
    {
        /// <summary>
        /// These status codes are shared by the grid combo column, the saved plotStatus values and
        /// the file drawType check; CreatePlotStatusDic labels 1 as stored, 2 as sent for
        /// countersign and 3 as deleted.
        /// </summary>
        public const int c_drawingStatus_1 = 1;
        public const int c_drawingStatus_2 = 2;
        public const int c_drawingStatus_3 = 3;

        /// <summary>
        /// Checks run in this order: a node must be selected, a file whose drawType equals status 2
        /// is refused, the node text must name a DWG file, and a file already in a review workflow
        /// is refused. Only after all of these pass does the update form open for the node.
        /// </summary>
        public override void Run(object sender)
        {
            if (StopUsingMode.StartCheck("c20c1c7b5b5e4ef48e4cf171ea2f0d44")) return; // 停用模式
            if (SelectedNode2 == null)
            {
                return;
            }
            DesignNodeTag tag = SelectedNode2.Tag as DesignNodeTag;
            // When FileDataRow is null the countersign check is skipped; otherwise the drawType
            // cell is compared as text against "2".
            if (tag.FileDataRow != null && tag.FileDataRow["drawType"].ToString() == c_drawingStatus_2.ToString())
            {
                BIMHelper.ShowMessage("当前为汇签图纸，请取消发送汇签之后在进行此操作");
                return;
            }
            if (!DwgHelper.IsDWGFile(SelectedNode2.Text))
            {
                BIMHelper.ShowMessage("当前选中的节点不是图纸文件，请选中图纸文件后在进行操作！");
                return;
            }
            if (CheckIsInWfProcess(SelectedNode2, true))
            {
                return;
            }
            ToolStripItem ts = sender as ToolStripItem;
            // The form is shown modelessly and gets the menu item text as its title.
            FrmUpdatePlotStatus fr = new FrmUpdatePlotStatus(SelectedNode2);
            fr.Text = ts.Text;
            fr.Show();
        }        

        /// <summary>
        /// Rebuilds one file's grid rows. Rows from an earlier load of that file are removed first.
        /// New rows are added only when the node is checked (or the tree has no check boxes) and
        /// the drawing is open or can be opened. With checkReadOnly, it stops with a message if the
        /// drawing is open read-only. It returns quietly when the node's file id is below 1.
        /// </summary>
        public static void LoadPlotStatus(DataGridView dgvPlotStatus, DataGridViewComboBoxColumn columnStatus, TreeNode currCheckNode, bool checkReadOnly)
        {
            if (StopUsingMode.StartCheck("b7c28f4eb92f44c59bef4e4e39de0030")) return; // 停用模式
            DesignNodeTag designtag = currCheckNode.Tag as DesignNodeTag;
            if (designtag.GetFileID() < 1)
            {
                return;
            }
            BIMSession bimSession = new AutoCADKit();
            string dwgFilePath = BIMDesignPanel.Instance.GetFilePath(currCheckNode);
            // The grid's existing DataView is reused so that rows of other files stay in it; a new
            // empty table is made only when the grid has no DataView bound yet.
            DataView dvPlotStatus = dgvPlotStatus.DataSource as DataView;
            if (dvPlotStatus == null)
            {
                dvPlotStatus = CreateEmptyData().DefaultView;
            }
            // 先删除原来的信息
            DeletePlotStatus(dvPlotStatus, currCheckNode);
            // 未选中的图纸就不从数据库里取出来显示了(也就是不比较了)
            if (currCheckNode.TreeView.CheckBoxes && !currCheckNode.Checked)
            {
                return;
            }

            if (checkReadOnly && CadUtility.IsDocumentOpen(dwgFilePath) && CadUtility.CheckIsReadOnly(dwgFilePath))
            {
                BIMHelper.ShowMessage("获取详情失败，该图纸已被其他用户锁定，请打开图纸后再点击详情。");
                return;
            }
            // A drawing that is not open is opened through BIMOperator with file-state checking
            // turned off. The following test checks again, because if the open does not succeed
            // nothing is loaded.
            if (!CadUtility.IsDocumentOpen(dwgFilePath))
            {
                BIMOperator op = new BIMOperator(designtag.GetFileID(), dwgFilePath);
                op.FileRow = designtag.FileDataRow;
                op.CheckFileState = false;
                op.Open();
            }
            if (CadUtility.IsDocumentOpen(dwgFilePath))
            {
                using (Progress progress = new Progress("正在访问图纸信息"))
                {
                    DataSet dsAutoDetail = null;
                    DataSet dsDbData = null;
                    
                    // Each row of dsDbData's first table is one drawing block and carries DrawNo
                    // and DrawName; that row is later stored whole in the grid row for
                    // GetBlockHandles.
                    bimSession.GetDwgProperty(true, dwgFilePath, out dsDbData, out dsAutoDetail);

                    if (dsDbData != null)
                    {
                        // The saved statuses are fetched once per file and then matched to each
                        // block by name and number.
                        DataSet ds = DataUtility.GetPlotStatus(designtag.GetFileID());
                        foreach (DataRow dr in dsDbData.Tables[0].Rows)
                        {
                            string drawingNo = dr["DrawNo"].ToString();
                            string drawingName = dr["DrawName"].ToString(); 
                            int drawingStatus = GetDrawingStatus(columnStatus, ds, drawingNo, drawingName);
                            // CreatePlotStatusRow returns an existing row for the same file id,
                            // number and name, so repeated blocks do not add duplicates. The extra
                            // cells below are set on either path, and the source block row is kept
                            // in dsDbData.
                            DataRow row = CreatePlotStatusRow(dvPlotStatus.Table, designtag.GetFileID(), drawingNo, drawingName, drawingStatus);
                            row["dwgFilePath"] = dwgFilePath;
                            row["filename"] = currCheckNode.Text;
                            // validDraw starts as true, so every loaded drawing counts as checked
                            // for GetCheckedRows.
                            row["validDraw"] = true;
                            row["dsDbData"] = dr;
                        }                        
                        // Turning off AutoGenerateColumns keeps the grid's designed columns
                        // instead of adding one column per table column.
                        dgvPlotStatus.AutoGenerateColumns = false;
                        dgvPlotStatus.DataSource = dvPlotStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the three-entry lookup bound to the status combo column, mapping 状态号 values to
        /// 状态名 labels. Entry order matters, because GetDrawingStatus uses the first entry, status
        /// 1, as its default.
        /// </summary>
        public static void CreatePlotStatusDic(DataGridViewComboBoxColumn columnStatus)
        {
            if (StopUsingMode.StartCheck("800d4501badf45e79c2a27c04818027e")) return; // 停用模式
            DataTable dtStatus = new DataTable();
            dtStatus.Columns.Add("状态号", typeof(int));
            dtStatus.Columns.Add("状态名", typeof(string));
            DataRow dr = dtStatus.NewRow();
            dr["状态号"] = c_drawingStatus_1;
            dr["状态名"] = "已入库";
            dtStatus.Rows.Add(dr);
            dr = dtStatus.NewRow();
            dr["状态号"] = c_drawingStatus_2;
            dr["状态名"] = "已发送汇签";
            dtStatus.Rows.Add(dr);
            dr = dtStatus.NewRow();
            dr["状态号"] = c_drawingStatus_3;
            dr["状态名"] = "已删除";
            dtStatus.Rows.Add(dr);
            columnStatus.DataSource = dtStatus.DefaultView;
            columnStatus.ValueMember = "状态号";
            columnStatus.DisplayMember = "状态名";
        }       

        /// <summary>
        /// Returns the saved plotStatus of the first record whose drawing name and number match. If
        /// there is no match or the value is empty, it returns the combo column's first status
        /// instead. Example: a block with no saved record gets 1, and a record holding "3" gives 3.
        /// Returns -1 when StartCheck stops it.
        /// </summary>
        public static int GetDrawingStatus(DataGridViewComboBoxColumn columnStatus, DataSet dsDbData, string drawingNo, string drawingName)
        {
            if (StopUsingMode.StartCheck("9f3a6c441ca7467d82f08f2be1329cc1")) return -1; // 停用模式
            DataView dv = columnStatus.DataSource as DataView;
            int drawingStatus = Convert.ToInt32(dv[0]["状态号"]);
            List<DataRow> rows = DataUtility.SelectDrawings(dsDbData.Tables[0], drawingName, drawingNo);
            if (rows.Count > 0)
            {
                string strPlotStatus = rows[0]["PlotStatus"].ToString();
                return string.IsNullOrEmpty(strPlotStatus) ? drawingStatus : Convert.ToInt32(strPlotStatus);
            }
            return drawingStatus;
        }

        public static void DeletePlotStatus(DataView dvPlotStatus, TreeNode fileNode)
        {
            if (dvPlotStatus == null)
            {
                return;
            }
            // Rows are gathered into a list before deleting, because deleting a newly added row
            // removes it from the collection that would otherwise be walked. AcceptChanges then
            // takes the deleted rows out of the table.
            List<DataRow> rows = GetPlotStatusRows(dvPlotStatus, fileNode);
            foreach (DataRow row in rows)
            {
                row.Delete();
            }
            dvPlotStatus.Table.AcceptChanges();
        }

        /// <summary>
        /// Schema of the grid table. The dsDbData column holds the whole source DataRow from
        /// GetDwgProperty, which GetBlockHandles reads back for the block handle. Returns null when
        /// StartCheck stops it.
        /// </summary>
        public static DataTable CreateEmptyData()
        {
            if (StopUsingMode.StartCheck("23dd7ca8cfcb49ea87ead6fae2e982d0")) return null; // 停用模式
            DataTable dt = new DataTable();
            dt.Columns.Add("fileid", typeof(int));
            dt.Columns.Add("drawingNo", typeof(string));
            dt.Columns.Add("drawingName", typeof(string));
            dt.Columns.Add("drawingStatus", typeof(int));
            dt.Columns.Add("validDraw", typeof(bool));
            dt.Columns.Add("filename", typeof(string));
            dt.Columns.Add("dwgFilePath", typeof(string));
            dt.Columns.Add("dsDbData", typeof(DataRow));
            return dt;
        }

        /// <summary>
        /// Upserts a row keyed by file id, drawing number and name. A matching row only has its
        /// drawingStatus replaced and is returned. Otherwise a new row is filled, added to the
        /// table and returned. Returns null when StartCheck stops it.
        /// </summary>
        public static DataRow CreatePlotStatusRow(DataTable plotStatus, int fileid, string drawingNo, string drawingName, int drawingStatus)
        {
            if (StopUsingMode.StartCheck("987ed33edc8244b09384cc6771d2ca52")) return null; // 停用模式
            List<DataRow> rows = DataUtility.SelectDrawings(plotStatus, drawingName, drawingNo, "fileid", fileid);
            DataRow newRow;
            if (rows.Count == 0)
            {
                newRow = plotStatus.NewRow();
                newRow["fileid"] = fileid;
                newRow["drawingNo"] = drawingNo;
                newRow["drawingName"] = drawingName;
            }
            else
            {
                rows[0]["drawingStatus"] = drawingStatus;
                return rows[0];
            }            
            newRow["drawingStatus"] = drawingStatus;
            plotStatus.Rows.Add(newRow);
            return newRow;
       }

        /// <summary>
        /// Rows are matched by plain text equality between their dwgFilePath and the path the panel
        /// resolves for the node, so two nodes resolving to the same path share rows.
        /// </summary>
        public static List<DataRow> GetPlotStatusRows(DataView dvPlotStatus, TreeNode tn)
        {
            List<DataRow> result = new List<DataRow>();
            string dwgFilePath = BIMDesignPanel.Instance.GetFilePath(tn); ;
            foreach (DataRow row in dvPlotStatus.Table.Rows)
            {
                if (row["dwgFilePath"].ToString() == dwgFilePath)
                {
                    result.Add(row);
                }                
            }
            return result;
        }

        /// <summary>
        /// True only when the list is non-empty and every row has status 3. Example: statuses 3, 3,
        /// 3 give true; 3, 3, 1 give false; an empty list gives false.
        /// </summary>
        public static bool CheckIsAllDelete(List<DataRow> drs)
        {
            int c = 0;
            foreach (DataRow dr in drs)
            {
                if (Convert.ToInt32(dr["drawingStatus"]) == c_drawingStatus_3)
                {
                    c++;
                }               
            }
            return c == drs.Count && drs.Count > 0;
        }

        /// <summary>
        /// Reads each grid row's source block row from its dsDbData cell and files that row's
        /// BlockHandle by status. Status 2 goes to the modify list. Status 3 goes to the delete
        /// list, and its source row goes to blockRows_remove. Status 1 adds nothing. The modify and
        /// delete lists are replaced with new ones, but blockRows_remove is appended to, so the
        /// caller must pass a non-null list.
        /// </summary>
        public static void GetBlockHandles(List<DataRow> drs  ,ref List<long> blockHandles_modify, ref List<long> blockHandles_delete, ref List<DataRow> blockRows_remove)
        {
            if (StopUsingMode.StartCheck("0d147365782c465aace2319fef451123")) return; // 停用模式
            blockHandles_modify = new List<long>();
            blockHandles_delete = new List<long>();
            foreach (DataRow dr in drs)
            {
                DataRow row = dr["dsDbData"] as DataRow;
                long handle = Convert.ToInt64(row["BlockHandle"]);
                int status = Convert.ToInt32(dr["drawingStatus"]);
                if (status == c_drawingStatus_2)
                {
                    blockHandles_modify.Add(handle);
                }
                else if (status == c_drawingStatus_3)
                {
                    blockHandles_delete.Add(handle);
                    blockRows_remove.Add(row);
                }                
            }            
        }

        /// <summary>
        /// Returns early when the file has no saved statuses or none equal to 1. Otherwise it reads
        /// the drawing's blocks without using the grid. For each saved record matched to a block by
        /// name and number, it collects the block handle into a modify list for status 2 or a
        /// delete list for status 3. showProgress decides whether a three-step progress window
        /// wraps the work; a null Progress inside using is allowed.
        /// </summary>
        public static void CheckAndSetPlotStatus(int fileid, string dwgFilePath, bool showProgress, bool autoSave)
        {
            if (StopUsingMode.StartCheck("50c17eef88ef4dfabdd512ecc2ccc50d")) return; // 停用模式
            DataSet dsAutoDetail = null;
            DataSet dsDbData = null;
            BIMSession bimSession = new AutoCADKit();
            List<long> blockHandles_modify = new List<long>();
            List<long> blockHandles_delete = new List<long>();
            DataSet ds = DataUtility.GetPlotStatus(fileid);
            if (ds.Tables[0].Rows.Count == 0)
            {
                return;
            }
            // This DataTable filter expression selects records whose plotStatus equals 1.
            DataRow[] effectiveRows = ds.Tables[0].Select(string.Format("plotStatus = {0}", c_drawingStatus_1));
            if (effectiveRows.Length == 0)
            {
                return;
            }                  
            using (Progress progress = showProgress ? new Progress(3, "正在访问图纸信息") : null)
            {
                if (progress != null) progress.Next();
                bimSession.GetDwgProperty(false, dwgFilePath, out dsDbData, out dsAutoDetail);  // Document不一致的问题
                if (progress != null) progress.Next(); 
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    List<DataRow> drs = DataUtility.SelectDrawings(dsDbData.Tables[0], row["drawingName"].ToString(), row["drawingNo"].ToString());
                    if (drs.Count == 0)
                    {
                        // 这种情况是 以前发送校审时 取消了所有的块，现在才来检查线稿，所以是存在的。
                    }
                    else
                    {
                        long handle = Convert.ToInt64(drs[0]["BlockHandle"]);
                        int drawingStatus = Convert.ToInt32(row["drawingStatus"]);

                        if (drawingStatus == c_drawingStatus_2)
                        {
                            blockHandles_modify.Add(handle);
                        }
                        else if (drawingStatus == c_drawingStatus_3)
                        {
                            blockHandles_delete.Add(handle);
                        }                        
                    }
                }
                if (progress != null) progress.Next();
            }
        }

        /// <summary>
        /// Sorts the file's saved records into three lists by plotStatus 1, 2 and 3, dropping other
        /// values. Each entry is the drawing number followed directly by the name, e.g. "A01" and
        /// "Plan" give "A01Plan". The ref lists are replaced with new ones, and the result tells
        /// whether any record exists.
        /// </summary>
        public static bool GetPlotStatus(
            int fileid,
            ref List<string> blocks_ok,
            ref List<string> blocks_modify,
            ref List<string> blocks_delete)
        {
            blocks_ok = new List<string>();
            blocks_modify = new List<string>();
            blocks_delete = new List<string>();
            DataSet ds = DataUtility.GetPlotStatus(fileid);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                int status = Convert.ToInt32(row["plotStatus"]);
                string x = row["drawingNo"].ToString() + row["drawingName"].ToString();
                if (status == 1)
                {
                    blocks_ok.Add(x);
                }
                else if (status == 2)
                {
                    blocks_modify.Add(x);
                }
                else if (status == 3)
                {
                    blocks_delete.Add(x);
                }
            }
            return ds.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Sets validDraw on every row seen through the bound DataView; nothing happens when the
        /// grid is not bound to a DataView.
        /// </summary>
        public static void SetAllCheck(DataGridView dgv, bool isChecked)
        {
            DataView dv = dgv.DataSource as DataView;
            if (dv != null)
            {
                foreach (DataRowView drv in dv)
                {
                    drv["validDraw"] = isChecked; // validDraw列时需要后续cell改变事件以保证文件信息生效而专门设置的一列
                }
            }
        }

        /// <summary>
        /// Collects the underlying rows whose validDraw is true, in view order; an unbound grid
        /// gives an empty list.
        /// </summary>
        public static List<DataRow> GetCheckedRows(DataGridView dgv)
        {
            List<DataRow> result = new List<DataRow>();
            DataView dv = dgv.DataSource as DataView;
            if (dv != null)
            {
                foreach (DataRowView drv in dv)
                {
                    if (Convert.ToBoolean(drv["validDraw"]))
                    {
                        result.Add(drv.Row);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the node's FTP path in the current project's workflows. Returns true only when
        /// the file is in a workflow and showMsg is true, and in that case it also shows the
        /// message.
        /// </summary>
        public static bool CheckIsInWfProcess(TreeNode fileNode, bool showMsg)
        {
            string ftpPath = BIMDesignPanel.Instance.GetFtpPath(fileNode);
            if (DataUtility.CheckIsInWfProcess(WebService.s_Proj_id, ftpPath))
            {
                if (showMsg)
                {
                    BIMHelper.ShowMessage("图纸已启动线稿校审流程，请使用校审的模式进行比对。");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 更新文件绘图类型.
        /// </summary>
        /// <param name="fileid">fileid</param>
        /// <param name="dwgFilePath">dwgFilePath</param>
        /// <param name="drawType">打印比对出的类型 1正常线稿出图 2汇签</param>
        /// <param name="drawRemark">drawRemark</param>
        public static void UpdateFileDrawType(int fileid, string dwgFilePath, int drawType, string drawRemark)
        {
            string filename = Path.GetFileName(dwgFilePath);
            // The database draw type is written before any rename.
            DataUtility.UpdateFileDrawType(fileid, drawType, drawRemark);
            string draftStr = "_线稿校";
            // 如果文件名中，已经包含“_线稿校”，则先处理线稿文件名称后，再进行后续操作
            if (filename.Contains(draftStr))
            {
                // Everything from the first marker onward is dropped up to the extension,
                // including any suffix, so "A_线稿校1.dwg" becomes "A.dwg".
                string newName = filename.Substring(0, filename.IndexOf(draftStr)) + Path.GetExtension(filename);
                DeletePlotFile.RenamePath(fileid, dwgFilePath, newName);
            }
        }

        /// <summary>
        /// Works like GetPlotStatus with three differences: it keeps caller-supplied lists
        /// (creating only null ones) and clears them, it compares plotStatus as text, and it
        /// formats each entry as number(name), e.g. "A01(Plan)". Returns before touching the lists
        /// when StartCheck stops it.
        /// </summary>
        public static void GetPlotStatusInfo(int fileid, ref List<string> effectiveBlocks, ref List<string> modifiedBlocks, ref List<string> deletedBlocks)
        {
            if (StopUsingMode.StartCheck("c8fbdfce444843a187d1527c86d0bc07")) return;

            if (effectiveBlocks == null)
                effectiveBlocks = new List<string>();

            if (modifiedBlocks == null)
                modifiedBlocks = new List<string>();

            if (deletedBlocks == null)
                deletedBlocks = new List<string>();

            effectiveBlocks.Clear();
            modifiedBlocks.Clear();
            deletedBlocks.Clear();

            DataSet ds = DataUtility.GetPlotStatus(fileid);

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string status = row["plotStatus"].ToString();
                string x = string.Format("{0}({1})", row["drawingNo"], row["drawingName"]);
                if (status == "1")
                {
                    effectiveBlocks.Add(x);
                }
                else if (status == "2")
                {
                    modifiedBlocks.Add(x);
                }
                else if (status == "3")
                {
                    deletedBlocks.Add(x);
                }
            }
        }
    }
}
