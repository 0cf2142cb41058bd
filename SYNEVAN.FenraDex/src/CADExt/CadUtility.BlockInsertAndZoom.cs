/*
 * Static helpers for working with AutoCAD drawings: they collect drawing text for automated
 * checking against an "_OLD" baseline copy, attach and bind external references, insert frame
 * blocks with property text, step numbering values from one inserted block to the next, and zoom
 * the view. GetOnlineCheckText, InsertXrefReference, BindXrefReferences and InsertBlocks take a
 * per-path lock object from DwgLocker.GetGlobalLocker and hold it with Monitor, so calls on the
 * same drawing path run one at a time. Database edits run inside a DwgLocker document lock and a
 * DwgTransaction that is committed in a finally block. InsertBlocks runs the longest chain: it
 * unlocks baselayer, imports the block definition, inserts by jig or at given points using
 * GetInsertBlockRotate and GetInsertBlockScale, writes property text while
 * SetAutoContinuousPropertyValues steps the numbering, and finally calls SetDIMScale.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Data;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using SYNEVAN.FenraDex.CADExt.Forms;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// AutoCAD相关操作
    /// </summary>
    public static partial class CadUtility
    {
        #region 自动校审
        
        /// <summary>
        /// 获取文件中识别点附近的文字
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="existsECheckPoint"></param>
        /// <existsTZCheckText>存在校审
        /// - true:使用校审基线
        /// - false:使用全文校审基线</existsTZCheckText>
        /// <returns></returns>
        public static DataSet GetOnlineCheckText(string dwgFilePath, bool existsECheckPoint, ref bool existsTZCheckText)
        {
            // The lock object is looked up by drawing path and held for the whole method. The
            // outer finally releases it on every exit, including the early returns and the
            // exception thrown when the dialog is cancelled.
            object obj = DwgLocker.GetGlobalLocker(dwgFilePath);
            System.Threading.Monitor.Enter(obj);

            try
            {
                DataSet ds2 = null;
                DataSet oldDs1 = null;
                Log.Write2("\t读取文件中的文字...");
                string BIMValue = BIMConfig.GetBIMValue("TZCheckByAll");
                // When an E-check point exists or the TZCheckByAll setting is exactly "true", all
                // text is read with no layer filter and returned without comparison. In that case
                // existsTZCheckText keeps the value the caller passed in.
                if (existsECheckPoint || BIMValue == "true")
                {
                    Log.Write2("\t读取文件中的文字:ok");
                    ds2 = GetRefFilesInfo(dwgFilePath, null);
                    RefreshCheckText(ds2);

                    return ds2;
                }
                // This flag is set only on the baseline path, so the caller can tell that
                // comparison against the check layer was done.
                existsTZCheckText = true;
                Log.Write2("\t修订后...");
                // The baseline is a sibling file with "_OLD" before the extension; for example
                // C:\a\plan.dwg gives C:\a\plan_OLD.dwg. If that file is missing, no comparison
                // happens and every row of the current drawing is kept.
                string text = Path.Combine(Path.GetDirectoryName(dwgFilePath), Path.GetFileNameWithoutExtension(dwgFilePath) + "_OLD" + Path.GetExtension(dwgFilePath));
                using (new Progress("正在读取配置的基线，请稍等..."))
                {
                    // The document is opened before the current check layer is read. Both the new
                    // and the old data sets are then read with that same layer, so their rows can
                    // be compared.
                    OpenDocument(dwgFilePath, false);
                    string layer = ECheckPoint.GetCurrentCheckLayer();
                    ds2 = GetRefFilesInfo(dwgFilePath, layer);
                    if (File.Exists(text))
                    {
                        oldDs1 = GetRefFilesInfo(text, layer);
                    }
                }

                // Comparison runs only when both sets exist and both have rows; otherwise ds2
                // passes on unchanged.
                if (oldDs1 != null && ds2 != null && ds2.Tables[0].Rows.Count > 0 && oldDs1.Tables[0].Rows.Count > 0)
                {
                    // Matching rows are collected first and deleted after the scan, so the Rows
                    // collection is not changed while it is being enumerated.
                    List<DataRow> list = new List<DataRow>();
                    foreach (DataRow rows1 in ds2.Tables[0].Rows)
                    {
                        string newText = rows1["Text"].ToString();
                        foreach (DataRow modifiedDataRow in oldDs1.Tables[0].Rows)
                        {
                            // An old row is compared by TextNoSymbol when that column exists,
                            // otherwise by Text. The match is ordinal and ignores case, and the
                            // first match ends the inner loop. For example, a new "Beam B1"
                            // matches an old "BEAM b1" and is dropped, so only new or changed text
                            // remains.
                            string oldText = modifiedDataRow.Table.Columns.Contains("TextNoSymbol") ? modifiedDataRow["TextNoSymbol"].ToString() : modifiedDataRow["Text"].ToString();
                            if (newText.Equals(oldText, StringComparison.OrdinalIgnoreCase))
                            {
                                list.Add(rows1);
                                break;
                            }
                        }
                    }

                    foreach (DataRow dataRow in list)
                    {
                        dataRow.Delete();
                    }

                    // AcceptChanges removes the rows marked as deleted, so the row counts below
                    // see only the text that changed.
                    ds2.AcceptChanges();
                }

                // With nothing left to check, the set is returned at once after its TagCode 17003
                // rows are removed, and no dialog or layer move takes place.
                if (ds2.Tables[0].Rows.Count == 0)
                {
                    RefreshCheckText(ds2);
                    return ds2;
                }

                ds2.Tables[0].DefaultView.RowFilter = string.Format("{0} = '{1}' or (TagCode = '17003')", DBNull.Value, ECheckPoint.GetCurrentCheckLayer());
                // The selection dialog appears only when the filtered view has rows; otherwise
                // every remaining row goes straight to the layer move.
                if (ds2.Tables[0].DefaultView.Count > 0)
                {
                    using (FrmImpEntities frmImpEntitiesX = new FrmImpEntities())
                    {
                        frmImpEntitiesX.Text = frmImpEntitiesX.Text + "--" + Path.GetFileName(dwgFilePath);
                        frmImpEntitiesX.LoadData(ds2.Tables[0].DefaultView);
                        if (frmImpEntitiesX.ShowDialog() == DialogResult.OK)
                        {
                            // Rows the user unchecked are deleted and accepted, so their entities
                            // are neither moved nor returned.
                            foreach (DataRow uncheckedRow in frmImpEntitiesX.GetUnCheckedRows())
                            {
                                uncheckedRow.Delete();
                            }

                            ds2.AcceptChanges();
                        }
                        else
                        {
                            // Cancelling the dialog aborts the whole call with an exception, and
                            // the lock is still released by the outer finally.
                            throw new Exception("取消了操作");
                        }
                    }
                }

                // Every entity still listed is moved onto the layer whose name is the current user
                // name.
                if (ds2.Tables[0].Rows.Count > 0)
                {
                    bool isSave = false;
                    string userName = WebService.s_UserName;
                    Document arxDocument = DwgHelper.GetArxDocument(dwgFilePath);
                    using (DwgLocker dwgLocker = new DwgLocker(arxDocument))
                    {
                        using (DwgTransaction dwgTransaction = new DwgTransaction(arxDocument.Database, dwgLocker))
                        {
                            try
                            {
                                // The layer named after the user is opened for read; only its Id
                                // is needed as the target for SetLayerId.
                                LayerTableRecord layer = DwgHelper.GetLayer(arxDocument.Database, dwgTransaction, userName, OpenMode.ForRead);
                                foreach (DataRow dataRow2 in ds2.Tables[0].Rows)
                                {
                                    try
                                    {
                                        // Rows without an ObjectId are skipped. A DBNull ObjHandle
                                        // becomes 0, and any handle that is not positive is
                                        // skipped as well.
                                        if (dataRow2["ObjectId"] == DBNull.Value)
                                        {
                                            continue;
                                        }

                                        long value = dataRow2["ObjHandle"] == DBNull.Value ? 0L : Convert.ToInt64(dataRow2["ObjHandle"]);
                                        if (value > 0L)
                                        {
                                            // The stored handle is turned back into an ObjectId
                                            // and opened for write. The "as Entity" cast yields
                                            // null for objects that are not entities, and those
                                            // are skipped.
                                            Entity dbObject = dwgTransaction.GetObject(arxDocument.Database.GetObjectId(false, new Handle(value), 0), OpenMode.ForWrite) as Entity;
                                            // An entity already on the user's layer (compared
                                            // ignoring case) is left alone, so isSave becomes true
                                            // only when at least one entity actually moves.
                                            if (dbObject != null && !userName.Equals(dbObject.Layer, StringComparison.OrdinalIgnoreCase))
                                            {
                                                dbObject.SetLayerId(layer.Id, true);
                                                isSave = true;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure on one row is logged, and the loop goes on
                                        // with the next row.
                                        Log.Write(ex);
                                    }
                                }
                            }
                            finally
                            {
                                // The commit runs in finally, so moves made before an exception
                                // are kept. The drawing is saved only if something moved.
                                dwgTransaction.Commit();
                                if (isSave)
                                {
                                    Save(dwgFilePath);
                                }
                            }
                        }
                    }
                }

                DataRow[] array = ds2.Tables[0].Select(string.Format("{0} = '' or ({1})", DBNull.Value, "TagCode = '17003'"));
                // The selected rows, including the TagCode 17003 rows that were needed only for
                // the dialog and the layer move, are removed from the returned set.
                foreach (DataRow dataRow3 in array)
                {
                    dataRow3.Delete();
                }

                ds2.AcceptChanges();
                return ds2;
            }
            finally
            {
                System.Threading.Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// 去掉只供移图层和选择窗口用的记录（TagCode 17003），返回的文字中不再含有它们
        /// </summary>
        static void RefreshCheckText(DataSet ds)
        {
            // The method returns without changes when there is no data set, no table, or no
            // TagCode column, so the filter is never evaluated against a table that lacks that
            // column.
            if (ds == null || ds.Tables.Count == 0 || !ds.Tables[0].Columns.Contains("TagCode")) return;
            foreach (DataRow row in ds.Tables[0].Select("TagCode = '17003'"))
            {
                row.Delete();
            }
            // DataSet.AcceptChanges commits these deletions and also any other pending changes in
            // the whole data set.
            ds.AcceptChanges();
        }
        
        #endregion

        #region 插入参照
        /// <summary>
        /// 插入参照
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="refFilePath"></param>
        /// <param name="prjNameDirectory"></param>
        /// <param name="insertPoint"></param>
        /// <param name="scale"></param>
        /// <param name="rotation"></param>
        /// <param name="overlay"></param>
        /// <param name="layers">设置图层状态，不可为空</param>
        /// <returns></returns>
        public static bool InsertXrefReference(string dwgFilePath, string refFilePath, string prjNameDirectory,
            double[] insertPoint, double scale, double rotation, bool overlay, DataSet layers)
        {
            // Any exception, including one from taking the lock, is logged and turned into a false
            // result.
            try
            {
                SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();
                object obj = DwgLocker.GetGlobalLocker(dwgFilePath);
                System.Threading.Monitor.Enter(obj);
                try
                {
                    Autodesk.AutoCAD.Interop.AcadDocument mainAcadDoc = DwgHelper.GetAcadDocument(dwgFilePath);
                    // This returns false when no COM document is found for the path. The finally
                    // still releases the lock.
                    if (mainAcadDoc == null) return false;

                    //重新创建文件引用数据集
                    if (s_file_refs.ContainsKey(dwgFilePath.ToLower()))
                    {
                        s_file_refs.Remove(dwgFilePath.ToLower());
                    }

                    // The xref name is the reference file name without its extension, trimmed; for
                    // example "D:\p\ Grid A .dwg" gives "Grid A".
                    string refName = Path.GetFileNameWithoutExtension(refFilePath).Trim();

                    #region 设置工程目录

                    prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);
                    // The project directory is checked first and then used to build the path
                    // stored in the xref. refFilePath is passed by ref and may come back changed.
                    string relpath = SYNEVAN.FenraDex.CADExt.CadUtility.GetXrefRelativePath(dwgFilePath, ref refFilePath, prjNameDirectory);

                    #endregion

                    // The xref is attached to the block of the active layout, using the same scale
                    // on X, Y and Z. overlay picks an overlay instead of an attachment.
                    object reference = mainAcadDoc.ActiveLayout.Block.AttachExternalReference(relpath, refName, insertPoint, scale, scale, scale, rotation, overlay, null);
                    // Layer states are applied only when layers has at least one table; a null or
                    // empty data set still leaves the attach in place and returns true.
                    if (layers != null && layers.Tables.Count > 0)
                    {
                        SYNEVAN.FenraDex.CADExt.CadUtility.SetLayers(dwgFilePath, refName, layers, false);
                    }
                    return true;
                }
                finally
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            catch (Exception ex)
            {
                CadApp.WriteLog("插入图纸引用失败...", ex);
                return false;
            }
        }
        #endregion

        #region 绑定参照
        /// <summary>
        /// 绑定参照
        /// </summary>
        /// <param name="dwgFileName"></param>
        /// <param name="insertBind"></param>
        /// <param name="autoSave"></param>
        public static bool BindXrefReferences(string dwgFileName, bool insertBind, bool autoSave)
        {
            // The outer catch returns false for any failure, including errors raised while taking
            // the lock.
            try
            {
                SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();

                object obj = DwgLocker.GetGlobalLocker(dwgFileName);
                System.Threading.Monitor.Enter(obj);

                try
                {
                    bool result = true;
                    bool state = false;
                    bool isSave = false;
                    using (DwgLocker dwgLocker = new DwgLocker(dwgFileName))
                    {
                        // When state comes back true, the database was opened here, and it is
                        // disposed in the finally below.
                        Database db = DwgHelper.GetDatabase(dwgFileName, out state, true);

                        using (DwgTransaction dwgTransaction = new DwgTransaction(db, dwgLocker))
                        {
                            try
                            {
                                List<string> blockNames = new List<string>();
                                ObjectIdCollection xrefIds = new ObjectIdCollection();
                                XrefGraph xrefGraph = DwgHelper.GetHostDwgXrefGraph(db, true);
                                if (xrefGraph != null)
                                {
                                    int numNodes = xrefGraph.NumNodes;
                                    // The loop starts at 1 because node 0 of an XrefGraph is the
                                    // host drawing itself.
                                    for (int i = 1; i < numNodes; i++)
                                    {
                                        XrefGraphNode xrefNode = xrefGraph.GetXrefNode(i);
                                        // Only top-level xrefs are collected, and only those whose
                                        // block table record id is set and not erased.
                                        if (xrefNode != null && !xrefNode.IsNested && !xrefNode.BlockTableRecordId.IsNull && !xrefNode.BlockTableRecordId.IsErased)
                                        {
                                            xrefIds.Add(xrefNode.BlockTableRecordId);
                                            blockNames.Add(xrefNode.Name);
                                        }
                                    }
                                }

                                if (xrefIds.Count > 0)
                                {
                                    // insertBind is passed straight to Database.BindXrefs, where
                                    // true binds in Insert style (symbol names merged) and false
                                    // binds with prefixed names.
                                    db.BindXrefs(xrefIds, insertBind);
                                    isSave = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // An error marks the result false, but the transaction is still
                                // committed in the finally.
                                Log.Write(ex);
                                result = false;
                            }
                            finally
                            {
                                dwgTransaction.Commit();
                                try
                                {
                                    // The file is saved only when something was bound and the
                                    // caller asked for autoSave. Errors while saving or disposing
                                    // are swallowed and do not change the result.
                                    if (isSave && autoSave)
                                    {
                                        DwgHelper.SaveAs(db, dwgFileName);
                                    }


                                    if (state && db != null)
                                    {
                                        db.Dispose();
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    return result;
                }
                finally
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            catch { return false; }
        }
        #endregion

        #region 插入多图块

        /// <summary>
        /// 检查插入的位置是否可以生成块
        /// </summary>
        /// <returns></returns>
        public static bool CheckBlockInsertPosition()
        {
            // The current space counts as model space when its name equals the first space name,
            // compared ignoring case.
            string first_space_name = DwgHelper.GetFirstSpaceName();
            string current_space_name = DwgHelper.GetCurrentSpaceName();
            string blockInsertSpace = BIMConfig.GetBIMValue("BlockInsertSpace");
            if (string.Equals(first_space_name, current_space_name, StringComparison.OrdinalIgnoreCase))
            {// 当前空间是模型空间
                // A BlockInsertSpace value of "PS" requires paper space and "MS" requires model
                // space. Any other value, including a missing one, allows both. A refusal shows a
                // message and returns false.
                if (string.Equals(blockInsertSpace, "PS", StringComparison.OrdinalIgnoreCase))
                {
                    BIMHelper.ShowMessage("当前空间是模型空间，请先切换到“图纸空间”后，再插入图框块...");
                    return false;
                }
            }
            else
            {
                if (string.Equals(blockInsertSpace, "MS", StringComparison.OrdinalIgnoreCase))
                {
                    BIMHelper.ShowMessage("当前空间是图纸空间，请先切换到“模型空间”后，再插入图框块...");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查baselayer图层是否是被锁定状态
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dwgLocker"></param>
        public static void CheckBaseLayerIsLocked(Database db, DwgLocker dwgLocker)
        {
            // Nothing is done when Caller.IsUnified is set.
            if (Caller.IsUnified) return;
            try
            {
                using (DwgTransaction dwgTransaction = new DwgTransaction(db, dwgLocker))
                {
                    try
                    {
                        // The baselayer layer is opened for write and unlocked if it is locked.
                        // This runs before a block is imported in InsertBlocks, whose default
                        // layer is also baselayer.
                        LayerTableRecord layerTableRecord = DwgHelper.GetLayer(db, dwgTransaction, "baselayer", OpenMode.ForWrite);
                        if (layerTableRecord != null && layerTableRecord.IsLocked)
                        {
                            layerTableRecord.IsLocked = false;
                        }
                    }
                    finally
                    {
                        dwgTransaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the block insert goes on even if unlocking
                // fails.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 动态块缩放属性
        /// </summary>
        /// <param name="scale"></param>
        /// <param name="pt"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private static double GetInsertBlockScale(double scale, double[] pt, double width, double height)
        {
            // This returns the scale it was given; the point and size arguments are not read.
            return scale;
        }

        /// <summary>
        /// 动态块缩放角度
        /// </summary>
        /// <param name="db"></param>
        /// <param name="rotate"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        private static double GetInsertBlockRotate(Database db, double rotate, double[] pt)
        {
            double angle = 0;
            // A point with four or more values carries its own angle in pt[3], which replaces the
            // rotate passed in.
            if (pt != null && pt.Length >= 4)
            {
                rotate = pt[3];
            }

            // When a UCS matrix is in use, the angle from the UCS X axis to world X is added, and
            // its sign follows the UCS X direction's Y component. GetAngleTo returns radians from
            // 0 to π. For example, a UCS X of (0,1,0) adds +π/2, and (0,-1,0) adds -π/2.
            if (IsUseUCSMatrix(db))
            {
                Vector3d ucsxdir = db.Ucsxdir;
                double angleTo = ucsxdir.GetAngleTo(Vector3d.XAxis);

                ucsxdir = db.Ucsxdir;
                if (ucsxdir.Y > 0.0)
                {
                    angle = angleTo * 1.0;
                }
                else
                {
                    angle = angleTo * -1.0;
                }
            }
            rotate += angle;
            return rotate;
        }

        /// <summary>
        /// 插入块
        /// </summary>
        /// <param name="dwgFilePath">图纸路径</param>
        /// <param name="blockFile">块dwg路径</param>
        /// <param name="blockName">块名称</param>
        /// <param name="defaultLayer">默认插入图层</param>
        /// <param name="scale">插入比例</param>
        /// <param name="rotate">插入角度</param>
        /// <param name="propertys">动态属性</param>
        /// <param name="insertPoints">插入坐标数组</param>
        /// <param name="signLayer">标注值层名</param>
        /// <param name="setDIMScale">是否修改默认标注比例</param>
        /// <param name="drawingNames"></param>
        /// <param name="continuousSelPointInsert">连续选点插入图框</param>
        /// <param name="block_width"></param>
        /// <param name="block_height"></param>
        /// <param name="isReplaceBlocks"></param>
        public static bool InsertBlocks(string dwgFilePath, string blockFile, string blockName, string defaultLayer, double scale, double rotate, DataSet propertys, List<double[]> insertPoints, string signLayer, bool setDIMScale, List<string> drawingNames, bool continuousSelPointInsert = false, double block_width = 0.0, double block_height = 0.0, bool isReplaceBlocks = false)
        {
            // Any running command is cancelled before the drawing lock is taken.
            SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();
            bool result = false;
            try
            {
                object obj = DwgLocker.GetGlobalLocker(dwgFilePath);
                System.Threading.Monitor.Enter(obj);
                try
                {
                    if (string.IsNullOrEmpty(dwgFilePath))
                    {
                        return false;
                    }

                    AcadDocument acadDoc = DwgHelper.GetAcadDocument(dwgFilePath);
                    if (acadDoc == null)
                    {
                        return false;
                    }

                    // The application is activated and the target drawing is made the active
                    // document before any jig or insert runs.
                    CadApp cadApp = new CadApp();
                    CadApp.Active(false);
                    SYNEVAN.FenraDex.CADExt.CadUtility.ActivateDocument(dwgFilePath);

                    //需要进行属性设置的图块
                    List<BlockReference> needSetPropertyBlocks = new List<BlockReference>();

                    if (string.IsNullOrEmpty(defaultLayer))
                        defaultLayer = "baselayer";
                    Document arxDocument = DwgHelper.GetArxDocument(dwgFilePath);
                    using (DwgLocker dwgLocker = new DwgLocker(arxDocument))
                    {
                        Database database = arxDocument.Database;

                        #region 插入块到图纸块表
                        string msg = null;
                        // baselayer is unlocked before the block definition is imported into the
                        // drawing.
                        CheckBaseLayerIsLocked(database, dwgLocker);

                        // The block definition must import successfully. On failure the returned
                        // message is shown and false is returned.
                        bool blockInserted = BlockHelper.ImportBlock(database, blockFile, blockName, out msg);
                        if (!blockInserted)
                        {
                            BIMHelper.ShowMessage(msg);
                            return false;
                        }
                        #endregion

                        if (insertPoints == null || insertPoints.Count == 0)
                        {
                            // Without configured points, the rotation is adjusted for the UCS
                            // once, and the block is placed interactively with a jig.
                            rotate = GetInsertBlockRotate(database, rotate, null);
                            if (continuousSelPointInsert)
                            {
                                // In continuous mode the jig repeats until InsertBlockWithJig
                                // returns null, and every placed block is kept for the property
                                // step.
                                while (true)
                                {
                                    BlockReference block = BlockHelper.InsertBlockWithJig(arxDocument, blockName, scale, rotate, true);
                                    if (block != null)
                                    {
                                        needSetPropertyBlocks.Add(block);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                BlockReference block = BlockHelper.InsertBlockWithJig(arxDocument, blockName, scale, rotate, false);
                                if (block != null)
                                {
                                    needSetPropertyBlocks.Add(block);
                                }
                            }
                        }
                        else
                        {
                            #region 在配置的位置生成图块
                            // With configured points, one transaction covers all inserts and is
                            // committed even if one of them throws.
                            using (DwgTransaction transaction = new DwgTransaction(database, dwgLocker))
                            {
                                try
                                {
                                    foreach (double[] pt in insertPoints)
                                    {
                                        // scale is reassigned on each pass. Each point's rotation
                                        // is derived from the passed rotate, so the UCS angle is
                                        // applied once per point.
                                        double ptRotate = GetInsertBlockRotate(database, rotate, pt);
                                        scale = GetInsertBlockScale(scale, pt, block_width, block_height);
                                        BlockReference block = BlockHelper.InsertBlock(database, transaction, blockName, scale, ptRotate, pt);
                                        if (block != null)
                                        {
                                            needSetPropertyBlocks.Add(block);
                                        }
                                    }

                                }
                                finally
                                {
                                    transaction.Commit();
                                }
                            }
                            #endregion
                        }

                        // The result is true only when at least one block reference was created,
                        // and property text is written only in that case.
                        result = needSetPropertyBlocks.Count > 0;
                        #region 设置图块属性
                        if (result && propertys != null)
                        {
                            //设置图块
                            DataTable blockInfoTable = propertys.Tables["BlockInfo"];
                            if (blockInfoTable != null)
                            {
                                DataRow[] drs2 = blockInfoTable.Select("Name='Plottable'");
                                // The Plottable value is stored in the static
                                // s_NonPlottablePropertys field, which outlives this call. If the
                                // row is missing, the value from an earlier call stays.
                                if (drs2.Length > 0) s_NonPlottablePropertys = drs2[0]["Value"].ToString();
                            }

                            using (DwgTransaction trans = new DwgTransaction(database, dwgLocker))
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(s_NonPlottablePropertys))
                                    {
                                        // The TZCheckMarks layer is created only when that stored
                                        // value is not empty.
                                        DwgHelper.CreateLayer(database, trans, "TZCheckMarks", false);
                                    }

                                    DwgHelper.CreateLayers(database, trans, defaultLayer, propertys);


                                    for (int i = 0; i < needSetPropertyBlocks.Count; i++)
                                    {

                                        // When drawing names are given, block i gets
                                        // drawingNames[i] in the DrawingNo row. Blocks past the
                                        // end of that list fall through to the stepping branch.
                                        if (drawingNames != null && drawingNames.Count > 0 && i < drawingNames.Count)
                                        {
                                            DataRow[] drs = propertys.Tables[0].Select("Name='DrawingNo'");
                                            if (drs.Length > 0)
                                            {
                                                drs[0]["Value"] = drawingNames[i];
                                            }
                                        }
                                        else
                                        {
                                            // propertys is changed in place, so from the second
                                            // block on, each block sees values stepped once more
                                            // than the block before. For example, DrawingNo "A-01"
                                            // becomes "A-02" and then "A-03".
                                            if ((continuousSelPointInsert || isReplaceBlocks) && i >= 1)
                                            {
                                                SetAutoContinuousPropertyValues(propertys);
                                            }
                                        }

                                        BlockReference blockReference = needSetPropertyBlocks[i];
                                        //图框生成图层名称
                                        //注意：在执行方法DwgHelper.CreateLayers初始化所有方案的目录以后
                                        //根加属性设置的图层名称，找到自身的图层
                                        //为了在方案间自由切换，设置是可见图层
                                        BlockHelper.SetBlockReferenceLayer(database, trans, blockReference.ObjectId, defaultLayer, true);
                                        // The property text for this block is created on its layer
                                        // at the current scale.
                                        DwgHelper.CreateMText(arxDocument, acadDoc, blockReference, database, trans, dwgFilePath, propertys, defaultLayer, scale, true);
                                    }

                                    // The sign value layer is turned off unless
                                    // BIMHelper.ShowSignValueLayerAlways is set.
                                    DwgHelper.SetSignLayerIsOff(database, trans, !BIMHelper.ShowSignValueLayerAlways);

                                }
                                finally
                                {
                                    trans.Commit();
                                }

                                // The dimension scale is changed after the commit, using the scale
                                // after the last pass through the loop.
                                CadUtility.SetDIMScale(acadDoc, scale, setDIMScale);
                            }
                        } 
                        #endregion
                    }
                    // The editor is regenerated only when blocks were replaced at configured
                    // points.
                    if (isReplaceBlocks && insertPoints != null && insertPoints.Count > 0)
                    {
                        arxDocument.Editor.Regen();
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown, so callers get the exception rather
                // than a false result.
                result = false;
                CadApp.WriteLog("生成图框块失败...", ex);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 递进图号
        /// </summary>
        /// <param name="drawingNo"></param>
        /// <returns></returns>
        public static string IncreaseContinuousDrawingNo(string drawingNo)
        {
            // The last segment after '_' and then after '-' holds the number. For example,
            // "JG_A-007" yields v1 "007", prefix "JG_A", separator '-', and the result "JG_A-008".
            string[] arr = drawingNo.Split('_');
            arr = arr[arr.Length - 1].Split('-');
            string v1 = arr[arr.Length - 1];
            string result = drawingNo;
            int newInt;
            // This branch applies when a prefix exists. The single character just before v1 is
            // kept as the separator between the prefix and the new number.
            if (drawingNo.Length > v1.Length)
            {
                string first = drawingNo.Substring(0, drawingNo.Length - v1.Length - 1);
                // If the last segment is not numeric, the drawing number is returned unchanged.
                if (int.TryParse(v1, out newInt))
                {
                    newInt++;
                    // The number is padded with four zeros and cut to the width of v1. A carry
                    // past that width keeps only the rightmost digits, so "A-99" becomes "A-00".
                    string newStr = "0000" + newInt.ToString();
                    newStr = newStr.Substring(newStr.Length - v1.Length);
                    string lastv1 = drawingNo.Substring(drawingNo.Length - v1.Length - 1, 1);
                    result = first + lastv1 + newStr;
                }
            }
            else
            {
                // A value with no separator is stepped whole and keeps its width, so "09" becomes
                // "10". An empty string is returned as it is.
                if (int.TryParse(drawingNo, out newInt))
                {
                    newInt++;
                    string newStr = "0000" + newInt.ToString();
                    result = newStr.Substring(newStr.Length - drawingNo.Length);
                }
            }
            return result;
        }

        /// <summary>
        /// 图号递进
        /// </summary>
        /// <param name="propertys"></param>
        public static void IncreaseContinuousDrawingNo(DataSet propertys)
        {
            // Stepping happens only when Caller.IsUnified is set.
            if (Caller.IsUnified)
            {
                List<string> blockPropertys = SYNEVAN.FenraDex.DataUtility.Split(BIMConfig.AutoIncrementBlockPropertys);
                // Each configured entry is joined with " or " as a row filter expression next to
                // Name='DrawingNo', so every matching row is stepped.
                string filter = "Name='DrawingNo' or " + SYNEVAN.FenraDex.DataUtility.Join(blockPropertys, " or ") + " ";
                DataRow[] drs = propertys.Tables[0].Select(filter);
                foreach (DataRow dr in drs)
                {
                    string drawingNo = dr["Value"].ToString().Trim();
                    // Empty values are skipped, so blank properties stay blank.
                    if (string.IsNullOrEmpty(drawingNo)) continue;
                    dr["Value"] = IncreaseContinuousDrawingNo(drawingNo);
                }
            }
        }

        /// <summary>
        /// 递进图名
        /// </summary>
        /// <param name="propertys"></param>
        /// <param name="numberField"></param>
        public static void IncreaseContinuousNumberValue(DataSet propertys, string numberField)
        {
            if (Caller.IsUnified)
            {
                // Only the first row whose TagCode equals numberField is stepped, and only when
                // Caller.IsUnified is set.
                DataRow[] drs = propertys.Tables[0].Select("TagCode='" + numberField + "'");
                if (drs.Length > 0)
                {
                    string dv = drs[0]["Value"].ToString().Trim();
                    if (string.IsNullOrEmpty(dv)) return;
                    // The number after the last '/' is stepped when '/' is not the first
                    // character; for example "3/12" becomes "3/13".
                    int index = dv.LastIndexOf("/");
                    if (index > 0)
                    {
                        string first = dv.Substring(0, index).Trim();
                        string lastv = dv.Substring(index).TrimStart('/').Trim();
                        int newInt;
                        // Leading zeros are trimmed before parsing and are not restored, so "x/05"
                        // becomes "x/6". A value of zeros only, such as "0", parses as empty and
                        // stays unchanged.
                        if (int.TryParse(lastv.TrimStart('0'), out newInt))
                        {
                            newInt += 1;
                            drs[0]["Value"] = first + "/" + newInt.ToString();
                        }
                    }
                    else
                    {
                        int newInt;
                        // A value without '/' is stepped whole and stored as an int; "007" becomes
                        // 8. A value starting with '/' reaches this branch, fails to parse, and
                        // stays unchanged.
                        if (int.TryParse(dv.TrimStart('0'), out newInt))
                        {
                            newInt += 1;
                            drs[0]["Value"] = newInt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 递进属性值
        /// </summary>
        /// <param name="propertys"></param>
        public static void SetAutoContinuousPropertyValues(DataSet propertys)
        {
            try
            {
                #region 图纸序号递进
                // The steps run in this order inside one try block, so an exception in an earlier
                // step skips the later steps and is only logged.
                IncreaseContinuousDrawingNo(propertys);
                #endregion 图纸序号递进

                #region 图纸数量递进
                IncreaseContinuousNumberValue(propertys, "Drawingqty");
                #endregion

                #region 图纸页数递进
                IncreaseContinuousNumberValue(propertys, "Drawingtotal");
                #endregion

                #region 单梁、柱序号递进
                IncreaseContinuousNumberValue(propertys, "DrawingNo1");
                #endregion
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 修改标注比例
        /// </summary>
        /// <param name="acadDoc"></param>
        /// <param name="scale"></param>
        /// <param name="setDIMScale"></param>
        public static void SetDIMScale(AcadDocument acadDoc, double scale, bool setDIMScale)
        {
            // Nothing is sent unless setDIMScale is true and the scale is at least 1; a scale of
            // 0.5, for example, is ignored.
            if (setDIMScale && scale >= 1)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                StringBuilder sb2 = new StringBuilder();
                sb2.AppendLine();
                // SendCommand queues text on the AutoCAD command line. The first command sets
                // DIMSCALE, and the second runs DIMOVERRIDE with the same value, where each \r
                // answers a prompt like Enter.
                acadDoc.SendCommand(string.Format("-dimscale {0}\n", scale));
                acadDoc.SendCommand(string.Format("._dimoverride\r -dimscale {0}\r\r", scale));
            }
        }
        #endregion

        #region 窗口缩放

        /// <summary>
        /// 全屏显示当前图形。 相当于cad中的 -v a
        /// </summary>
        public static void ZoomAll()
        {
            SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();
            // The zoom is delegated to the shared application wrapper after any running command
            // has been cancelled.
            CadApp.s_CadApp.ZoomAll();
        }

        /// <summary>
        /// 将整个图形显示在显示窗口中，并延伸充满整个窗口。相当于cad中的 -v e
        /// </summary>
        public static void ZoomExtents()
        {
            SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();
            CadApp.s_CadApp.ZoomExtents();
        }

        /// <summary>
        /// 放大或缩小窗口内指定的区域。相当于cad中的 -v w p1 p2
        /// </summary>
        /// <param name="lowerLeft">窗口左下方坐标</param>
        /// <param name="upperRight">窗口右上方坐标</param>
        public static void ZoomWindow(double[] lowerLeft, double[] upperRight)
        {
            SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();
            // The arrays are wrapped as Point3d and passed to the overload below, which cancels
            // running commands again.
            ZoomWindow(new Point3d(lowerLeft), new Point3d(upperRight));
        }

        /// <summary>
        /// 放大或缩小窗口内指定的区域。相当于cad中的 -v w p1 p2
        /// </summary>
        /// <param name="lowerLeft">窗口左下方坐标</param>
        /// <param name="upperRight">窗口右上方坐标</param>
        public static void ZoomWindow(Point3d lowerLeft, Point3d upperRight)
        {
            SYNEVAN.FenraDex.CADExt.CadUtility.DoCancel();
            // A window with zero width or zero height is ignored.
            if (lowerLeft.X == upperRight.X) return;
            if (lowerLeft.Y == upperRight.Y) return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                //转换坐标
                CadUtility.CheckUCSMatrix(doc.Database, ref lowerLeft, ref upperRight);
            }
            CadApp.s_CadApp.ZoomWindow(lowerLeft.ToArray(), upperRight.ToArray());
        }

        /// <summary>
        /// 试验。不推荐使用
        /// </summary>
        /// <param name="lowerLeft"></param>
        /// <param name="upperRight"></param>
        public static void ZoomWindow2(Point3d lowerLeft, Point3d upperRight)
        {
            // This runs only when Caller.IsUnified is set and a document is active.
            if (Caller.IsUnified)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    using (DwgLocker dwgLocker = new DwgLocker(doc))
                    {
                        using (DwgTransaction trans = new DwgTransaction(doc.Database, dwgLocker))
                        {
                            try
                            {
                                using (ViewTableRecord view = doc.Editor.GetCurrentView())
                                {
                                    // The view size comes from the absolute corner differences and
                                    // its center from their midpoint, so corner order does not
                                    // matter. For example, (0,0) and (100,50) give width 100,
                                    // height 50 and center (50,25).
                                    view.Height = System.Math.Abs(lowerLeft.Y - upperRight.Y);
                                    view.Width = System.Math.Abs(lowerLeft.X - upperRight.X);
                                    view.CenterPoint = new Point2d((lowerLeft.X + upperRight.X) / 2, (lowerLeft.Y + upperRight.Y) / 2);
                                    doc.Editor.SetCurrentView(view);
                                }
                            }
                            finally
                            {
                                trans.Commit();
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
} 
