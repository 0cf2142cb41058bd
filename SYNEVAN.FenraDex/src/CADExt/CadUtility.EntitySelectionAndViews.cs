/*
 * Lets callers who name a drawing by its file path zoom to an entity, save and restore the current
 * view, collect the handles and layers of entities that cross a rectangle, delete entities or
 * layers, split a block into its own file, and fill a directory drawing from DataSet definitions.
 * Many entry points take the per-path lock from DwgLocker.GetGlobalLocker and resolve the open
 * Document through DwgHelper. They then read or write objects inside a DwgTransaction bound to a
 * DwgLocker on that document, and commit in a finally block. The view methods share the static
 * field s_savedView, so SaveCurrentView has to run before RestoreCurrentView, and a restore clears
 * the field. Several methods log or swallow exceptions instead of rethrowing them, so callers see
 * a failure only as a false result or as unchanged lists.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SYNEVAN.FenraDex.CADExt
{
    //CAD Utility
    public static partial class CadUtility
    {
        /// <summary>
        /// Zoom目标
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="entId"></param>
        public static void ZoomObject(string dwgFilePath, ObjectId entId)
        {
            // The lock is keyed by drawing path and held through the zoom, so other locked
            // operations on the same path wait until the view change ends.
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                DoCancel();

                Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                // With no open document for the path there is nothing to zoom, so the method
                // returns without any effect.
                if (arxDoc == null)
                {
                    return;
                }
                Database dwg = arxDoc.Database;
                // Keeps its default value unless the id opens as an Entity and GetExtents3d
                // supplies extents.
                Extents3d bbox = new Extents3d();
                // The document lock and the transaction cover only reading the extents; the zoom
                // runs after both are disposed, while the path lock is still held.
                using (var dwgLocker = new DwgLocker(arxDoc))
                {
                    using (DwgTransaction t = new DwgTransaction(dwg, dwgLocker))
                    {
                        try
                        {
                            Entity ent = t.GetObject(entId, OpenMode.ForRead) as Entity;
                            // The as cast gives null for an id that opens to a non-entity object,
                            // and the method then returns without zooming; the finally block still
                            // commits and the using blocks still dispose.
                            if (ent == null)
                                return;

                            bbox = DwgHelper.GetExtents3d(ent);
                        }
                        finally
                        {
                            t.Commit();
                        }
                    }
                }

                // Zooms only when GetExtents3d returned something other than the default extents,
                // and uses the two corners as the window.
                if (bbox != default(Extents3d))
                {
                    ZoomWindow(bbox.MinPoint, bbox.MaxPoint);
                }
            }
        }


        /// <summary>
        /// Zoom目标
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="ent"></param>
        public static void ZoomObject(string dwgFilePath, Entity ent)
        {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                DoCancel();

                Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                if (arxDoc == null)
                {
                    return;
                }

                // The entity is used exactly as given, with no transaction or document lock;
                // arxDoc only serves to confirm that the drawing is open.
                Extents3d bbox = DwgHelper.GetExtents3d(ent);

                if (bbox != default(Extents3d))
                {
                    ZoomWindow(bbox.MinPoint, bbox.MaxPoint);
                }
            }
        }

        /// <summary>
        /// Zoom目标
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="objectId"></param>
        public static void ZoomObject(string dwgFilePath, long objectId)
        {
            // DwgHelper turns the numeric id into an ObjectId, and the ObjectId overload then
            // takes the path lock and does the zoom.
            ObjectId entId = DwgHelper.GetObjectId(objectId);
            ZoomObject(dwgFilePath, entId);
        }

        /// <summary>
        /// Zoom目标
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="handle"></param>
        public static void ZoomHandle(string dwgFilePath, long handle)
        {
            DoCancel();

            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc == null)
            {
                return;
            }

            // The handle arrives as a decimal long and is wrapped in a Handle for the database
            // lookup; createIfNotFound is false, so no new id is made for a handle that is not in
            // the database. This lookup runs before ZoomObject takes the path lock.
            ObjectId objectId = arxDoc.Database.GetObjectId(false, new Autodesk.AutoCAD.DatabaseServices.Handle(handle), 0);

            ZoomObject(dwgFilePath, objectId);
        }

        /// <summary>
        /// 获取当前CAD视图
        /// </summary>
        /// <param name="arxDoc"></param>
        public static ViewTableRecord GetCurrentView(Document arxDoc)
        {
            DoCancel();

            // A null document gives null instead of an exception.
            if (arxDoc == null)
            {
                return null;
            }

            return arxDoc.Editor.GetCurrentView();

        }

        /// <summary>
        /// 获取当前CAD视图
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public static object GetCurrentView(string dwgFilePath)
        {
            // Returns the view typed as object, so callers need no AutoCAD types;
            // SetCurrentView(string, object) accepts it back.
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            return GetCurrentView(arxDoc);
        }

        /// <summary>
        /// 设置当前CAD视图
        /// </summary>
        /// <param name="arxDoc"></param>
        public static void SetCurrentView(Document arxDoc, ViewTableRecord vtr)
        {
            DoCancel();

            // A null document or a null view leaves the current view unchanged.
            if (arxDoc == null || vtr == null)
            {
                return;
            }

            arxDoc.Editor.SetCurrentView(vtr);
        }

        /// <summary>
        /// 设置当前CAD视图
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public static void SetCurrentView(string dwgFilePath, object vtr)
        {
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            // The as cast turns any object that is not a ViewTableRecord into null, and the
            // overload above then ignores the call.
            SetCurrentView(arxDoc, vtr as ViewTableRecord);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public static void SaveCurrentView(string dwgFilePath)
        {
            try
            {
                // When the drawing is not open, GetCurrentView receives null and returns null, so
                // the stored view becomes null; if an exception is thrown instead, it is swallowed
                // and s_savedView keeps its earlier value.
                Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                s_savedView = GetCurrentView(arxDoc);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public static void RestoreCurrentView(string dwgFilePath)
        {
            try
            {
                // Nothing is applied unless SaveCurrentView stored a view; it is applied to
                // whatever document the given path resolves to now.
                if (s_savedView != null)
                {
                    Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                    SetCurrentView(arxDoc, s_savedView);
                }
            }
            catch
            {
            }
            finally
            {
                // Clearing the field in finally means each saved view is restored at most once,
                // even when applying it throws.
                s_savedView = null;
            }
        }


        /// <summary>
        /// 获取指定区中的实体信息
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public static void GetInsideEntity(string dwgFilePath, double[] startPoint, double[] endPoint,
            ref List<long> entityHandles,
            ref List<string> entityLayers)
        {
            // Passing -1 as entityType switches off the type filter in the overload below, so
            // every selected entity is counted.
            GetInsideEntity(dwgFilePath, startPoint, endPoint, -1, ref entityHandles, ref entityLayers);
        }

        /// <summary>
        /// 获取指定区中的实体信息
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        internal static void GetInsideEntity(string dwgFilePath, double[] startPoint, double[] endPoint, int entityType,
            ref List<long> entityHandles,
            ref List<string> entityLayers)
        {
            try
            {
                DoCancel();

                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    AcadSelectionSet ss = null;
                    // The lists are passed by ref so that null arguments can be replaced by new
                    // lists; entries already present are kept and new values are added without
                    // duplicates.
                    if (entityHandles == null)
                    {
                        entityHandles = new List<long>();
                    }
                    if (entityLayers == null)
                    {
                        entityLayers = new List<string>();
                    }

                    // An empty path uses the active COM document; otherwise the drawing is opened
                    // first and its own COM document is used.
                    AcadDocument doc = CadApp.s_CadApp.ActiveDocument;
                    if (!string.IsNullOrEmpty(dwgFilePath))
                    {
                        CadUtility.OpenDocument(dwgFilePath);
                        doc = DwgHelper.GetAcadDocument(dwgFilePath);
                    }
                    if (doc == null)
                    {
                        return;
                    }
                    try
                    {
                        Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);

                        Point3d p = new Point3d(startPoint);
                        Point3d s = new Point3d(endPoint);

                        // When IsUseUCSMatrix holds for the database, both corners are transformed
                        // by the inverse of the editor's current UCS matrix before the selection
                        // is made.
                        if (IsUseUCSMatrix(arxDoc.Database))
                        {
                            var M = arxDoc.Editor.CurrentUserCoordinateSystem.Inverse();
                            p = p.TransformBy(M);
                            s = s.TransformBy(M);
                        }

                        // A GUID without dashes gives the COM selection set a per-call name, so it
                        // does not reuse a set already in the document; the finally block below
                        // deletes it.
                        ss = doc.SelectionSets.Add(Guid.NewGuid().ToString().Replace("-", ""));
                        // Crossing mode picks entities inside the rectangle as well as those
                        // crossing its edges; the two Missing values leave the filter type and
                        // filter data unset.
                        ss.Select(AcSelect.acSelectionSetCrossing, p.ToArray(), s.ToArray(), System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                        if (ss.Count > 0)
                        {
                            // Only block references need database access, but the document lock
                            // and the transaction are opened once for the whole loop.
                            using (var dwgLocker = new DwgLocker(arxDoc))
                            {
                                using (DwgTransaction t = new DwgTransaction(arxDoc.Database, dwgLocker))
                                {
                                    try
                                    {
                                        foreach (Autodesk.AutoCAD.Interop.Common.AcadEntity entity in ss)
                                        {
                                            try
                                            {
                                                // entityType is compared with the COM EntityType
                                                // code; any negative value keeps every entity.
                                                if (entityType > -1 && entity.EntityType != entityType)
                                                {
                                                    continue;
                                                }

                                                //这里得到的句柄是16进制的数，需要转换为10进制的数才能用
                                                Int64 handle = Convert.ToInt64(entity.Handle, 16);
                                                // For example, a COM handle of "2A" parses as 42,
                                                // and that value is added only if it is not already
                                                // in the list.
                                                if (!entityHandles.Contains(handle))
                                                {
                                                    entityHandles.Add(handle);
                                                }
                                                if (!entityLayers.Contains(entity.Layer))
                                                {
                                                    entityLayers.Add(entity.Layer);
                                                }

                                                if (entity is Autodesk.AutoCAD.Interop.Common.AcadBlockReference)
                                                {
                                                    // The COM ObjectID is turned back into a managed
                                                    // ObjectId, so the reference can be opened in this
                                                    // transaction and its definition walked.
                                                    ObjectId objectId = DwgHelper.GetObjectId(arxDoc.Database, (long)entity.ObjectID, false);

                                                    BlockReference block = t.GetObject(objectId, OpenMode.ForRead, false) as BlockReference;

                                                    // Adds layers from the block definition only; no
                                                    // handles of the inner entities are collected.
                                                    GetInsideEntity_Append(block, t, entityHandles, entityLayers);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure on one entity is logged, and the loop
                                                // goes on to the next one.
                                                Log.Write(ex);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        t.Commit();
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The selection set is deleted even when selecting or the loop throws, so
                        // the named set does not stay in the document.
                        if (ss != null)
                        {
                            ss.Delete();
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                // Outer failures, including opening the drawing, are logged, and the lists keep
                // whatever they held at that point.
                Log.Write(ex);
            }
        }

        #region 获取指定区中的实体信息
        /// <summary>
        /// Collects the same handles and layers as GetInsideEntity, but selects through the managed
        /// Editor instead of a COM selection set and reads handles directly from the database
        /// objects.
        /// </summary>
        private static void GetInsideEntityCrossing(string dwgFilePath, double[] startPoint, double[] endPoint, int entityType,
            ref List<long> entityHandles,
            ref List<string> entityLayers)
        {
            try
            {
                DoCancel();

                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    AcadSelectionSet ss = null;
                    if (entityHandles == null)
                    {
                        entityHandles = new List<long>();
                    }
                    if (entityLayers == null)
                    {
                        entityLayers = new List<string>();
                    }

                    AcadDocument doc = CadApp.s_CadApp.ActiveDocument;
                    if (!string.IsNullOrEmpty(dwgFilePath))
                    {
                        CadUtility.OpenDocument(dwgFilePath);
                        doc = DwgHelper.GetAcadDocument(dwgFilePath);
                    }
                    if (doc == null)
                    {
                        return;
                    }
                    try
                    {
                        Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);

                        Point3d p = new Point3d(startPoint);
                        Point3d s = new Point3d(endPoint);

                        if (IsUseUCSMatrix(arxDoc.Database))
                        {
                            var M = arxDoc.Editor.CurrentUserCoordinateSystem.Inverse();
                            p = p.TransformBy(M);
                            s = s.TransformBy(M);
                        }

                        PromptSelectionResult selectionRes = arxDoc.Editor.SelectCrossingWindow(p, s);

                        // Only an OK status with a non-null selection is read; any other result
                        // leaves the lists as they are.
                        if (selectionRes.Status == PromptStatus.OK && selectionRes.Value != null)
                        {
                            using (var dwgLocker = new DwgLocker(arxDoc))
                            {
                                using (DwgTransaction t = new DwgTransaction(arxDoc.Database, dwgLocker))
                                {
                                    try
                                    {
                                        foreach (ObjectId recordId in selectionRes.Value.GetObjectIds())
                                        {
                                            DBObject obj = t.GetObject(recordId, OpenMode.ForRead, false);
                                            Entity ent = obj as Entity;
                                            // Objects that are not entities are skipped before any
                                            // filtering.
                                            if (ent == null)
                                            {
                                                continue;
                                            }
                                            var entity = ent.AcadObject as AcadEntity;
                                            // The type filter applies only when the entity exposes
                                            // a COM AcadEntity; an entity without one is kept
                                            // whatever entityType is.
                                            if (entity != null && entityType > -1 && entity.EntityType != entityType)
                                            {
                                                continue;
                                            }
                                            // Handle.Value is already a number, so the hex parsing
                                            // used in the COM version is not needed here.
                                            if (!entityHandles.Contains(obj.Handle.Value))
                                            {
                                                entityHandles.Add(obj.Handle.Value);
                                            }
                                            if (!entityLayers.Contains(ent.Layer))
                                            {
                                                entityLayers.Add(ent.Layer);
                                            }

                                            // Block references add the layers of their
                                            // definition's entities, as the COM version does.
                                            if (ent is BlockReference)
                                            {
                                                GetInsideEntity_Append(ent as BlockReference, t, entityHandles, entityLayers);
                                            }
                                            else if (ent.ToString().EndsWith("AcDbPolygonMesh") || obj.IsAProxy)
                                            {//多边形，无法获取到句柄
                                                continue;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        t.Commit();
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (ss != null)
                        {
                            ss.Delete();
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
        #endregion


        /// <summary>
        /// 获取图块实体层
        /// </summary>
        /// <param name="block"></param>
        /// <param name="t"></param>
        /// <param name="entityHandles"></param>
        /// <param name="entityLayers"></param>
        private static void GetInsideEntity_Append(Autodesk.AutoCAD.DatabaseServices.BlockReference block, DwgTransaction t,
            List<long> entityHandles,
            List<string> entityLayers)
        {
            // A null reference, such as one from a failed as cast, adds nothing.
            if (block == null)
                return;

            if (block != null)
            {
                BlockTableRecord blockRecord = t.GetObject(block.BlockTableRecord, OpenMode.ForRead, false) as BlockTableRecord;

                // Walks the block definition one level deep: a nested block reference adds its own
                // layer, but the definition it points to is not visited.
                foreach (ObjectId entId in blockRecord)
                {
                    Entity ent = t.GetObject(entId, OpenMode.ForRead, false) as Entity;
                    if (ent == null)
                        continue;

                    if (!entityLayers.Contains(ent.Layer))
                    {
                        entityLayers.Add(ent.Layer);
                    }
                }
            }
        }


        /// <summary>
        /// 删除实体和块参照，autoSave - 正常删除后是否自动保存
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="containHandles"></param>
        public static bool DeleteEntity(string dwgFilePath, List<long> containHandles, bool autoSave)
        {
            DoCancel();

            // Runs DoCancel first and then passes DwgHelper's result straight back to the caller.
            return DwgHelper.DeleteEntity(dwgFilePath, containHandles, autoSave);
        }

        /// <summary>
        /// 删除实体和块参照
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="deleteHandles"></param>
        public static bool DeleteEntity2(string dwgFilePath, List<long> deleteHandles, bool ignoreXrefs, bool autoSave)
        {
            DoCancel();

            return DwgHelper.DeleteEntity2(dwgFilePath, deleteHandles, ignoreXrefs, autoSave);
        }

        /// <summary>
        /// 删除Layers，autoSave - 正常删除后是否自动保存
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="deleteLayers"></param>
        public static bool DeleteLayers(string dwgFilePath, List<string> deleteLayers, bool autoSave)
        {
            // Unlike the two entity deletion methods, this one calls DwgHelper without DoCancel
            // first.
            return DwgHelper.DeleteLayers(dwgFilePath, deleteLayers, autoSave);
        }



        /// <summary>
        /// 分批时文件名中如果存在[EXT_COPY_DWG]则需换名字保存
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="oldSavePath"></param>
        /// <param name="newSavePath"></param>
        public static void CheckFileName(string savePath, out string oldSavePath, out string newSavePath)
        {
            // Both outputs stay null when the name has no marker, and callers test newSavePath to
            // tell whether a rename is needed.
            oldSavePath = null;
            newSavePath = null;
            string name = Path.GetFileNameWithoutExtension(savePath);

            // Only the file name is searched, not the directory. Example:
            // dir\Plan[EXT_COPY_DWG].dwg gives oldSavePath equal to the input and newSavePath
            // dir\Plan.dwg. Replace removes every occurrence of the marker.
            if (name.Contains("[EXT_COPY_DWG]"))
            {
                oldSavePath = savePath;
                var extention = Path.GetExtension(savePath);
                var dir = Path.GetDirectoryName(savePath);
                name = name.Replace("[EXT_COPY_DWG]", "") + extention;
                newSavePath = Path.Combine(dir, name);
            }
        }

        /// <summary>
        /// 分批
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="blockid"></param>
        /// <param name="spaceName"></param>
        /// <param name="saveFileName"></param>
        /// <param name="addChildPath">生成的子文件是否需要挂接在父文件下</param>
        /// <param name="signLayer"></param>
        /// <param name="printSignLayer"></param>
        /// <param name="dwgRow"></param>
        public static void SplitBlock(string dwgFilePath, long blockid, string spaceName, string saveFileName,
            bool addChildPath,
            string signLayer, string printSignLayer, DataRow dwgRow)
        {
            try
            {
                // The whole split runs under the path lock, after the source drawing has been
                // opened.
                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    OpenDocument(dwgFilePath);

                    string oldSavePath = null;
                    string newSavePath = null;
                    CheckFileName(saveFileName, out oldSavePath, out newSavePath);
                    // When the target name has the marker, the split first writes to the stripped
                    // name.
                    if (!string.IsNullOrEmpty(newSavePath))
                    {
                        saveFileName = newSavePath;
                    }
                    BlockHelper.SplitBlock(dwgFilePath, blockid, saveFileName, spaceName, addChildPath, dwgRow);

                    // The file written under the stripped name is copied back to the marked name,
                    // overwriting any file already there, and then the stripped copy is deleted;
                    // if the split wrote no file, nothing is copied.
                    if (!string.IsNullOrEmpty(newSavePath) && File.Exists(newSavePath))
                    {
                        FileService.CopyFile(newSavePath, oldSavePath, true);
                        FileService.DeleteFile(newSavePath);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged under a fixed label and are not passed on to the caller.
                CadApp.WriteLog("分批", ex);
            }
            finally
            {
                // A full garbage collection runs after every split, whether it succeeded or
                // failed.
                System.GC.Collect();
            }
        }

        /// <summary>
        /// 根据目录定义计算ML、FY的层数
        /// </summary>
        public static int GetMLFYPageDefRowCount(DataRow dirDefRow, DataSet dirPropertyDef)
        {
            int result = 0;
            #region 计算ML、FY的层数
            // The result stays 0 unless the definition table has rows for both of these RELA_ID
            // values.
            DataRow[] rarr = dirPropertyDef.Tables[0].Select("RELA_ID='MPa'");//图框右上角
            DataRow[] larr = dirPropertyDef.Tables[0].Select("RELA_ID='MPd'");//图框左下角
            if (rarr.Length > 0 && larr.Length > 0)
            {
                #region 计算ML、FY的层数
                double dis = 0;
                // A value that does not parse leaves dis at 0.
                double.TryParse(dirDefRow["PER_SHEET_HEIGHT"].ToString(), out dis);//行高

                //计算底部两个基点的高度差

                double[] mMinPoint = null;
                double[] mMaxPoint = null;

                double[] fyMinPoint = null;
                double[] fyMaxPoint = null;

                string tableName = rarr[0].Table.TableName;

                //ML
                DwgHelper.GetPointFromDefine(rarr[0], tableName, ref fyMinPoint, ref fyMaxPoint);
                //FY
                DwgHelper.GetPointFromDefine(larr[0], tableName, ref mMinPoint, ref mMaxPoint);

                // Each bottom height is the smaller Y of two points: larr's row fills mMinPoint
                // and mMaxPoint, and rarr's row fills fyMinPoint and fyMaxPoint.
                double bottomH2 = System.Math.Min(mMinPoint[1], mMaxPoint[1]);
                double bottomH1 = System.Math.Min(fyMinPoint[1], fyMaxPoint[1]);

                // Example: bottom heights of 20 and 100 with a row height of 8 give |20 - 100| / 8
                // = 10 rows.
                double row = Math.Abs(bottomH2 - bottomH1) / dis;

                // Convert.ToInt32 rounds to the nearest integer and sends halves to the even
                // number, so 10.5 becomes 10 and 11.5 becomes 12.
                result = System.Convert.ToInt32(row);
                #endregion
            }
            #endregion
            return result;
        }


        /// <summary>
        /// 最新的取值可能需要更新至图层定义
        /// </summary>
        /// <param name="dirDataList"></param>
        /// <param name="dirPropertyDef"></param>
        private static void SetPropertyDefine(DataSet dirDataList, DataSet dirPropertyDef)
        {
            // Runs only when the data list has a first row and its table has the 上一版设计号 column;
            // otherwise the definitions stay unchanged.
            if (dirDataList.Tables[0].Rows.Count > 0 && dirDataList.Tables[0].Columns.Contains("上一版设计号"))
            {
                var row = dirDataList.Tables[0].Rows[0];
                // Values from the first data row are written into the SHOW_MODE column of the
                // matching definition rows, which changes dirPropertyDef in place for the drawing
                // steps that read it later.
                DataRow[] rarr = dirPropertyDef.Tables[0].Select("RELA_ID='sn04'");//设计号预留区设计号
                if (rarr.Length > 0)
                {
                    rarr[0]["SHOW_MODE"] = row["上一版设计号"].ToString();
                }
                // The 图纸张号 value goes to the row with RELA_ID sn14; when either RELA_ID has no
                // row, that write is skipped.
                rarr = dirPropertyDef.Tables[0].Select("RELA_ID='sn14'");
                if (rarr.Length > 0)
                {
                    rarr[0]["SHOW_MODE"] = row["图纸张号"].ToString();
                }
            }
        }

        /// <summary>
        /// 根据已有定义文件创建目录图纸
        /// </summary>
        public static bool CreateDwgDirectory(string dwgFilePath,
            DataSet dirDef, DataSet dirPropertyDef, DataSet dirPageList, DataSet dirDataList, DataSet fieldDefs,
            string signLayer, string dirPageName, double defaultScale)
        {
            try
            {
                DoCancel();

                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    try
                    {
                        // An empty path returns false before any drawing work starts.
                        if (string.IsNullOrEmpty(dwgFilePath))
                            return false;

                        #region 获取图框信息
                        // The first row from BlockHelper is taken as the frame; its BRF_ENT column
                        // holds the BlockReference that is used for scaling and passed to both
                        // text-drawing calls.
                        DataTable dt = BlockHelper.GetBlockReference(dwgFilePath, true);
                        if (dt.Rows.Count == 0) return false;
                        var block = dt.Rows[0]["BRF_ENT"] as BlockReference;
                        #endregion

                        AcadDocument doc = DwgHelper.GetAcadDocument(dwgFilePath);
                        Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                        if (arxDoc == null)
                        {
                            return false;
                        }

                        // Only the first row of dirDef is used; its CAD_LAYER_FLAG goes to layer
                        // creation and to the header text.
                        DataRow drow0 = dirDef.Tables[0].Rows[0];
                        string cadLayerFlag = drow0["CAD_LAYER_FLAG"].ToString();

                        using (var dwgLocker = new DwgLocker(arxDoc))
                        {
                            Database dwg = arxDoc.Database;
                            using (DwgTransaction t = new DwgTransaction(dwg, dwgLocker))
                            {
                                bool filled = false;
                                try
                                {
                                    // The frame is rescaled only when defaultScale differs from
                                    // both the X and Y factors. For example, X = 1, Y = 2 and
                                    // defaultScale 1 leave it unchanged, while X = Y = 2 and
                                    // defaultScale 1 set all three factors to 1.
                                    if (defaultScale != block.ScaleFactors.X
                                        && defaultScale != block.ScaleFactors.Y)
                                    {
                                        // block came from the DataTable, so it is reopened for
                                        // write by its ObjectId within this transaction.
                                        BlockReference br = t.GetObject(block.ObjectId, OpenMode.ForWrite, false) as BlockReference;
                                        br.ScaleFactors = new Scale3d(defaultScale, defaultScale, defaultScale);
                                    }

                                    //最新的取值可能需要更新至图层定义
                                    SetPropertyDefine(dirDataList, dirPropertyDef);

                                    #region 设置图层状态
                                    // Runs after SetPropertyDefine, so the layer and text steps
                                    // see the updated definition rows; the page list is drawn
                                    // before the data list.
                                    DwgHelper.CreateLayers(dwg, t, cadLayerFlag, dirPropertyDef);
                                    #endregion

                                    #region 填写各目录信息
                                    //填写目录头信息
                                    DwgHelper.CreateMText(arxDoc, doc, block, dwg, t, dwgFilePath, dirPropertyDef, cadLayerFlag, defaultScale,
                                        false);
                                    //创建目录
                                    DrawNewMText(block, dwg, t, drow0, dirPropertyDef, dirPageList, fieldDefs,
                                        dirPageName, defaultScale,
                                        true);
                                    //创建目录
                                    DrawNewMText(block, dwg, t, drow0, dirPropertyDef, dirDataList, fieldDefs,
                                        dirPageName, defaultScale,
                                        false);
                                    #endregion

                                    // The sign layer is turned off unless
                                    // BIMHelper.ShowSignValueLayerAlways is set.
                                    DwgHelper.SetSignLayerIsOff(dwg, t, !BIMHelper.ShowSignValueLayerAlways);
                                    // Set last, so an exception in any earlier step leaves it
                                    // false and the save is skipped.
                                    filled = true;
                                }
                                finally
                                {
                                    // Commit runs whether or not the filling finished.
                                    t.Commit();
                                    // The drawing is written to disk only when it was filled
                                    // completely.
                                    if (filled)
                                    {
                                        DwgHelper.Save(arxDoc);
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Failures inside the lock are logged under a fixed label and reported as
                        // false.
                        CadApp.WriteLog("创建目录页", ex);
                        return false;
                    }
                }
                // The method returns false on early exits and on any logged failure.
                return true;
            }
            catch
            {
                // Exceptions raised outside the inner try, such as from taking the lock or from
                // the logging call, also give false.
                return false;
            }
        }
    }
}
