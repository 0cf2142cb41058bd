/*
 * Updates component drawings that are cut from a design drawing selected in the project tree. Run
 * saves and reopens the drawing, then shows a sub-file selection form whose OK handler calls
 * DoUpdateDwgFiles. That method checks that every chosen row is held by the current user, may
 * re-upload the main drawing, and then calls UpdateSubDwgFile once per row. Each row's drawing is
 * rebuilt from a copy of the main drawing: entities inside its block borders are deleted, xrefs
 * are checked, unlisted layers are removed, and the result is uploaded. A false result keeps the
 * form open.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using DevExpress.XtraTreeList.Nodes;

namespace SYNEVAN.FenraDex.Commands
{
    public class UpdateComponent : BaseCommand
    {
        /// <summary>
        /// 构件图层表的列名
        /// </summary>
        private static class comp_layers
        {
            /// <summary>
            /// Holds the list of layers a component keeps; entries are compared with upper-cased
            /// layer names of the main drawing.
            /// </summary>
            internal const string gc_layers = "gc_layers";
            internal const string gc_dwg_file = "gc_dwg_file";
            /// <summary>
            /// The value "设计版" marks the component for checkpoint handling in CheckXrefFiles.
            /// </summary>
            internal const string gc_version = "gc_version";
            /// <summary>
            /// Holds '|'-separated extents strings, each parsed into a min and max point by
            /// FrmSelectSubFiles.GetExtentsPoints.
            /// </summary>
            internal const string gc_blk_borders = "gc_blk_borders";
        }

        /// <summary>
        /// 构件文件表的列名
        /// </summary>
        private static class comp_files
        {
            internal const string gc_user_id = "gc_user_id";
        }

        public override string GroupMenuText
        {
            get { return "文件"; }
        }
        public override void Run(object sender)
        {
            if (DBHelper.CheckDatabaseConnection())
            {
                // Falls back to SelectedNode2 when no node is set; if both are null the command
                // does nothing.
                if (SelectedNode == null)
                {

                    SelectedNode = SelectedNode2;
                }
                if (SelectedNode == null)
                {
                    return;
                }
                BIMDesignPanel.DesignNodeTag designNodeTag = SelectedNode2.Tag as BIMDesignPanel.DesignNodeTag;

                string dwgFilePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode2);
                // Saving and then reopening makes the file on disk match the open drawing before
                // sub files are copied from it.
                CadUtility.Save(dwgFilePath);
                CadUtility.OpenDocument(dwgFilePath);

                //From created menu,get the menu item.
                System.Windows.Forms.ToolStripItem toolStripItem = sender as System.Windows.Forms.ToolStripItem;
                // The sender is expected to be a ToolStripItem, since its text names both the
                // BIMFile and the form.
                BIMFile bimFile = new BIMFile(toolStripItem.Text);
                //选择文件


                FrmSelectSubFiles frm = new FrmSelectSubFiles();
                frm.Text = toolStripItem.Text;
                frm.ShowKeepXRefs(false);
                frm.OKBtnText = "更新";
                // The update runs only when OK is pressed; a false result sets Cancel so the form
                // stays open for another try.
                frm.OKClick += new System.ComponentModel.CancelEventHandler(delegate(object s, System.ComponentModel.CancelEventArgs e)
                {
                    bool updated = DoUpdateDwgFiles(bimFile, dwgFilePath, designNodeTag.GetFileID(), frm.GetSelectedRows());
                    if (!updated)
                    {
                        e.Cancel = true;
                    }
                });

                // A result of zero or less counts as a load failure, so the form is disposed
                // without being shown.
                int res=frm.LoadData(dwgFilePath, designNodeTag.GetFileID(), 1);

                if (res > 0)
                {
                    frm.Show();
                }
                else
                {
                    BIMHelper.ShowMessage("文件加载失败");
                    frm.Dispose();
                }
            }

        }
        bool DoUpdateDwgFiles(BIMFile bimFile,string dwgFilePath ,int file_id,List<System.Data.DataRow> drSubFiles)
        {
            string olddwgvs = null;  //原dwg的版本号
            // An empty selection counts as success, so the form closes with no work done.
            if (drSubFiles.Count == 0)
            {
                return true;
            }

            //判断修改的文件时编辑状态(是我自己编辑的)
            foreach (DataRow dr in drSubFiles)
            {
                string user_id = dr["user_id"].ToString();
                string user_name = dr["user_name"].ToString();
                string filename = dr["filename"].ToString();
                // Any selected row not held by the current user stops the whole update before any
                // file is touched; the message depends on whether a holder name exists.
                if (user_id != WebService.s_UserID)
                {
                    if (string.IsNullOrEmpty(user_name))
                    {
                        BIMHelper.ShowMessage("文件: 【" + filename + "】\n 未经登记借出与更新,请经处理后再操作!\nError:File state is not editing (maybe it is forbidded)");
                    }
                    else
                    {
                       BIMHelper.ShowMessage("文件: 【" + filename + "】\n 已经被【" + user_name
                        + "】借出或有修改，请经处理后再更新!\nError:File state is not editing (maybe it is forbidded)");
                    }
                    return false;
                }
            }
            AutoCADKit autoCADKit = new AutoCADKit();
            // The step count is two for the layer read and the check-layer removal, plus one per
            // sub file.
            using (Progress prg = new Progress(drSubFiles.Count + 2, "Update Components ..."))
            {
                try
                {
                    prg.Next();

                    // The main drawing's layers are read once and reused as the layer table for
                    // every sub file.
                    DataSet layersDDT = CadUtility.GetLayers(dwgFilePath, true, false);
                    prg.Next();
                    // The main drawing is re-uploaded only when check layers were removed and the
                    // stored copy is not the latest version.
                    if (ECheckPoint.RemoveECheckLayers(dwgFilePath, true))
                    {
                        //移除构件的dwg中检查用的图层，如果有移除过的就返回true.
                        if (!BIMHelper.CheckIsLatestVersion(file_id, dwgFilePath, true))
                        {
                            string newdwgvs = null;   //新生成的DWG的版本号
                            System.Data.DataSet layersDDTTem = null;
                            System.Data.DataSet xDataDDT = null;
                            // GetDwgProperty needs the document open; an already open document is
                            // saved first so its changes are included.
                            if (autoCADKit.IsDocumentOpen(dwgFilePath))
                            {
                                CadUtility.Save(dwgFilePath);
                                newdwgvs = autoCADKit.GetDwgProperty(true, dwgFilePath, out  layersDDTTem, out  xDataDDT);
                            }
                            else
                            {
                                autoCADKit.OpenDocument(dwgFilePath);
                                newdwgvs = autoCADKit.GetDwgProperty(true, dwgFilePath, out layersDDTTem,out xDataDDT);
                            }
                            bimFile.UploadDwgFile(dwgFilePath, ref file_id, newdwgvs, ref olddwgvs);
                        }
                    }
                    foreach (DataRow dr in drSubFiles)
                    { //循环传输子图元文件
                        prg.Next();
                        // The loop stops at the first failing sub file; files already uploaded in
                        // this run stay uploaded.
                        if (!UpdateSubDwgFile(bimFile, prg, autoCADKit, dwgFilePath, file_id, dr, layersDDT))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the update with a message and a false result, which
                    // cancels the form close.
                    prg.Dispose();
                    BIMHelper.ShowMessage("Update Failed,please run the software again." + ex.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the upper-cased names of layers in the first table that the row's layer list
        /// lacks. For example, main layers WALL, DOOR and TEXT with a list of WALL and DOOR give
        /// [TEXT].
        /// </summary>
        List<string> GetNotContainsComponentLayers(DataRow fileRow, DataSet componentLayersDT)
        {
            List<string> returnedValue = new List<string>();

            List<string> lstDwgLayers = DataUtility.Split(fileRow[comp_layers.gc_layers].ToString());
            foreach (DataRow dr in componentLayersDT.Tables[0].Rows)
            {
                string layerName = dr["name"].ToString().ToUpper();
                if (!lstDwgLayers.Contains(layerName))
                {
                    returnedValue.Add(layerName);
                }
            }
            return returnedValue;
        }

        bool UpdateSubDwgFile(BIMFile bimFile, Progress prg, AutoCADKit autoCADKit, string sourceDwgFilePath,
            int mainFile_id, DataRow subfileRow, DataSet componentLayersDT)
        {
            try
            {
                int file_id = 0;
                string olddwgv = null;
                double[] ptMin = null;
                double[] ptMax = null;
                string newdwgv = null;
                string dirMsg = null;
                BIMDesignPanel bim = BIMDesignPanel.Instance;
                string prjPath = BIMDesignPanel.Instance.PrjNameDirectory;
                // Computed before the layer list is checked, though it is used only when the list
                // names specific layers.
                List<string> layerToDelList = GetNotContainsComponentLayers(subfileRow, componentLayersDT);
                string destDwgFilePath = System.IO.Path.Combine(bim.LocalPrjNameDirectory, subfileRow[comp_layers.gc_dwg_file].ToString());

                // Only an exact match on "设计版" enables the checkpoint path.
                bool isUpdateToCheckPoint = subfileRow[comp_layers.gc_version].ToString() == "设计版";
              
              
                // An unlocked file is locked first. A file held by another user aborts the update.
                // No file row means the file is written without a lock.
                DataRow fileRow = DataUtility.GetFileRow(WebService.s_Proj_id, destDwgFilePath, true);
                if (fileRow != null)
                {
                    string userID = fileRow[comp_files.gc_user_id].ToString();
                    if (string.IsNullOrEmpty(userID))
                    {
                        DataUtility.UpdateToLock(fileRow);
                    }
                    else if (userID != WebService.s_UserID)
                    {
                        BIMHelper.ShowMessage("构件文件已经被" + DataUtility.GetUserName(userID) + "借出修改");
                        return false;
                    }
                }
                
                // The target is closed before being overwritten, so the copy can replace it.
                autoCADKit.Close(destDwgFilePath);
                // The component starts as a full copy of the main drawing; entities and layers are
                // then taken away.
                FileService.CopyFile(sourceDwgFilePath, destDwgFilePath, true);
                string blkBorders = subfileRow[comp_layers.gc_blk_borders].ToString();
                if (!string.IsNullOrEmpty(blkBorders))
                {
                    // ZoomWindow changes the source drawing's view, so the view is saved here and
                    // restored after the borders are processed.
                    object currentView = CadUtility.GetCurrentView(sourceDwgFilePath);
                    List<long> ptList = new List<long>();
                    foreach (string strPoints in blkBorders.Split('|'))
                    {
                        // Segments that yield no points are skipped.
                        SYNEVAN.FenraDex.Forms.FrmSelectSubFiles.GetExtentsPoints(strPoints, out ptMin, out ptMax);
                        if (ptMin != null && ptMax != null)
                        {
                            autoCADKit.ZoomWindow(sourceDwgFilePath, ptMin, ptMax);
                            // Entity ids from all borders gather in one list and are deleted from
                            // the copy in a single call.
                            autoCADKit.GetInsideEntity(sourceDwgFilePath, ptMin, ptMax, ref ptList);
                        }
                    }
                    if (ptList.Count > 0)
                    {
                        autoCADKit.DeleteEntity(destDwgFilePath, ptList, true);
                    }
                    CadUtility.SetCurrentView(sourceDwgFilePath, currentView);
                }
                // Xref handling follows the checkpoint flag derived from the version column.
                SYNEVAN.FenraDex.Forms.FrmCreateComponent.CheckXrefFiles(prjPath,mainFile_id, sourceDwgFilePath, destDwgFilePath, 
                    isUpdateToCheckPoint,  true);
                // Purging runs only when the column exists and its value is "是".
                if (subfileRow.Table.Columns.Contains("是否清理文档") && subfileRow["是否清理文档"].ToString() == "是")
                {
                    DwgHelper.PurgeDwgData(destDwgFilePath,true,true);
                }
                // Unwanted layers are removed only when the row lists its kept layers; an empty
                // value or "全部" keeps all layers and uploads with property info from the main file.
                if (subfileRow[comp_layers.gc_layers].ToString() != "" && subfileRow[comp_layers.gc_layers].ToString() != "全部")
                {
                    if (layerToDelList.Count > 0)
                    {
                        // Layers are deleted first, and the purge afterwards removes data left
                        // unused by the deletion.
                        autoCADKit.DeleteLayers(destDwgFilePath, layerToDelList, true);
                        DwgHelper.PurgeDwgData(destDwgFilePath, true, true);
                    }
                    // With a layer list, the upload carries no property info from the main file.
                    dirMsg = null;
                }
                else
                {                   
                    // Reads property info of the main file and fills olddwgv by reference.
                    dirMsg = DataUtility.GetPropertyInfo(mainFile_id, ref olddwgv);
                }
                // Upload fills file_id and newdwgv; on failure olddwgv is the text shown in the
                // error message.
                bool res = bimFile.UploadDwgFile(destDwgFilePath, ref file_id, ref newdwgv, dirMsg, ref olddwgv);
                if (!res)
                {
                    // The progress display is disposed before the message box is shown.
                    prg.Dispose();
                    BIMHelper.ShowMessage("Update Failed. \n"+olddwgv);
                }
                return res;
            }
            catch (Exception ex)
            {
                // The exception is logged and false is returned, which ends the caller's loop over
                // sub files.
                Log.Write(ex);
                prg.Dispose();
                BIMHelper.ShowMessage("更新文件失败：" + ex.Message);
                return false;
            }
        }
    }
}
