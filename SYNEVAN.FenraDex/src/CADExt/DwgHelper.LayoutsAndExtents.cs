/*
 * Collects drawing helpers for layers, layouts, text and bounding boxes. DeleteLayers drives the
 * layer work in order: it moves the current layer off the layers to delete, collects the entities
 * on them, unlocks the layers, erases those entities, purges the layer ids, and finally deletes
 * each layer. Database work takes a lock on DwgLocker.GetGlobalLocker and runs in a
 * DwgTransaction. Methods that receive only a document or a path open their own locker and
 * transaction and commit in a finally block. Layout names come through the COM interop
 * AcadDocument.Layouts, while GetLayout reads the managed Layout. Text boxes are estimated from
 * Height and character count, and containment tests compare axis-aligned extents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        #region DWG操作
        /// <summary>
        /// 检查当前图层是否需要删除装饰线，如果需要则将当前图层设置为"DEFPOINTS".
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="trans">事务</param>
        /// <param name="deleteLayers">删除装饰线的图层名</param>
        public static void CheckAndSetCurrentLayer(Database db, DwgTransaction trans, List<string> deleteLayers)
        {
            // GetCurrentLayer gives null when the drawing has no current layer, and in that case
            // the current layer is left unchanged.
            LayerTableRecord ltr = GetCurrentLayer(db, trans);
            // A name matches when it is in the list as written or in upper case. Layer "Frame"
            // therefore matches a list entry "FRAME", but not an entry "frame".
            if (ltr != null &&
                (deleteLayers.Contains(ltr.Name) || deleteLayers.Contains(ltr.Name.ToUpper())))
            {
                //将当前图层设置为"DEFPOINTS"
                SetCurrentLayer(db, trans, "DEFPOINTS");
            }
        }
        /// <summary>
        /// 检查当前图层是否需要删除装饰线，如果需要则将当前图层设置为"DEFPOINTS".
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="trans">事务</param>
        /// <param name="deletelayerName">删除装饰线的图层名</param>
        public static void CheckAndSetCurrentLayer(Database db, DwgTransaction trans, string deletelayerName)
        {
            // Wraps the single name in a one-item list, so the matching rules are those of the
            // list overload.
            List<string> deleteLayers = new List<string>();
            deleteLayers.Add(deletelayerName);
            CheckAndSetCurrentLayer(db, trans, deleteLayers);
        }
        /// <summary>
        /// Returns the current layer's name, or null when there is none. Opens its own document
        /// lock and transaction, so the caller must not already hold a transaction for this use.
        /// </summary>
        public static string GetCurrentLayerName(Autodesk.AutoCAD.ApplicationServices.Document arxDoc)
        {
            string result = null;
            using (DwgLocker locker = new DwgLocker(arxDoc))
            {
                using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, locker))
                {
                    try
                    {
                        LayerTableRecord layer = GetCurrentLayer(arxDoc.Database, trans);
                        if (layer != null)
                        {
                            result = layer.Name;
                        }
                    }
                    finally
                    {
                        // The commit sits in finally, so the transaction is closed even when
                        // reading the layer throws. The work only reads, so committing writes no
                        // changes.
                        trans.Commit();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 获取DWG图档中当前图层。
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="trans">事务</param>
        /// <returns>当前图层。</returns>
        public static LayerTableRecord GetCurrentLayer(Database db, DwgTransaction trans)
        {
            // Every helper that touches this database locks the same per-database object, so these
            // calls are serialized across threads.
            lock (DwgLocker.GetGlobalLocker(db))
            {
                LayerTableRecord result = null;
                // A null Clayer would make GetObject fail, so the result stays null instead.
                if (db.Clayer != ObjectId.Null)
                {
                    // The as cast yields null if the id does not open as a LayerTableRecord.
                    result = trans.GetObject(db.Clayer, OpenMode.ForRead) as LayerTableRecord;
                }
                return result;
            }
        }
        /// <summary>
        /// 将当前图层{layerName}指定的图层.
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="trans">事务</param>
        /// <param name="layerName">图层名</param>
        public static void SetCurrentLayer(Database db, DwgTransaction trans, string layerName)
        {
            // Finds the layer by case-insensitive name, turns it on and makes it current. If no
            // layer matches, nothing changes and no error is raised.
            lock (DwgLocker.GetGlobalLocker(db))
            {
                LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                foreach (ObjectId objId in lt)
                {
                    // Each record is opened for write before its name is tested, because a match
                    // needs IsOff written on that same object.
                    LayerTableRecord layer = trans.GetObject(objId, OpenMode.ForWrite) as LayerTableRecord;
                    if (layer.Name.Equals(layerName, StringComparison.OrdinalIgnoreCase))
                    {
                        //打开关闭的图层
                        layer.IsOff = false;
                        // The layer is turned on before it becomes current.
                        db.Clayer = layer.Id;
                        // Only the first record whose name matches is used.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// BlockTableRecord是否为DWG参照图块
        /// </summary>
        /// <param name="btr"></param>
        /// <returns></returns>
        public static bool IsXrefBlockTableRecord(BlockTableRecord btr)
        {
            // True only for a record that is present, not erased, comes from an attached or
            // overlay reference, and has a non-empty path.
            return (btr != null && !btr.IsErased) && (btr.IsFromExternalReference || btr.IsFromOverlayReference) && !string.IsNullOrEmpty(btr.PathName);
        }
        #endregion
        #region 删除装饰线
        /// <summary>
        /// 删除装饰线(装饰线是指与页面标题栏重合的图线)
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="trans">事务</param>
        /// <param name="deleteLayers">要删除的图层名称列表</param>
        /// <returns>
        /// 如果没有任何图元删除，则返回 false；否则返回 true.
        /// </returns>
        public static bool DeleteLayers(Database db, DwgTransaction trans, List<string> deleteLayers)
        {
            // A null list or an empty list returns false before any lock is taken or any object is
            // opened.
            if (deleteLayers == null)
            {
                return false;
            }
            if (deleteLayers.Count == 0)
            {
                return false;
            }
            // Becomes true once any entity is erased, and later also when any DeleteLayer call
            // reports success.
            bool has_deleted = false;
            lock (DwgLocker.GetGlobalLocker(db))
            {
                //判断当前是否是在TANGENT
                bool isInTangent = CadUtility.CheckIsInTangent();
                List<string> already_delete_layers = new List<string>();
                //检查当前图层是否需要删除装饰线，如果需要则将当前图层设置为"DEFPOINTS"
                CheckAndSetCurrentLayer(db, trans, deleteLayers);
                //查找需要删除的对象Ids
                var delEntityIds = new List<ObjectId>();
                // Entities are only opened for read here, and their ids are collected. Erasing
                // waits for a later loop that runs after the layers are unlocked, so the walk does
                // not run while objects are being erased.
                DwgHelper.GetEntityRecords(null, db, trans, OpenMode.ForRead, false, (btId, entId, entity) =>
                {
                    // 根据 图层名称 删除 装饰线.
                    if (deleteLayers.Contains(entity.Layer) || deleteLayers.Contains(entity.Layer.ToUpper()))
                    {
                        // Uses the same exact-or-upper-case name rule as CheckAndSetCurrentLayer.
                        delEntityIds.Add(entId);
                    }
                    return false;
                });
                //对这些图层"解锁"(设置为"解锁"状态)
                SetLayersLocked(db, trans, deleteLayers, false);
                //删除模型空间中的对象
                foreach (ObjectId objId in delEntityIds)
                {
                    // Opened for write with openErased false. The layers were unlocked just before
                    // this, because AutoCAD refuses write access to entities on a locked layer.
                    DBObject dbObject = trans.GetObject(objId, OpenMode.ForWrite, false);
                    if (dbObject != null)
                    {
                        // A failure on one entity is logged and the loop goes on to the next one.
                        // has_deleted is set only after EraseEntity returns.
                        try
                        {
                            //删除图元
                            DwgHelper.EraseEntity(db, trans, dbObject, isInTangent);
                            has_deleted = true;
                        }
                        catch (System.Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }
                }
                // Purging only runs once at least one entity was erased, and only on the layers
                // to delete; the other layers of the drawing are left alone.
                if (has_deleted)
                {
                    //清理冗余的图块定义
                    LayerTable purgeTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                    // Names missing from the layer table are dropped by Has. The rest are mapped
                    // to their ids, and Distinct merges repeats. Layer table lookups ignore case,
                    // so entries "Frame" and "FRAME" give one id.
                    DwgHelper.PurgeDwgData(db, new ObjectIdCollection(deleteLayers.Where(purgeTable.Has).Select(n => purgeTable[n]).Distinct().ToArray()), trans);
                }
                //删除掉指定的图层
                foreach (var layerName in deleteLayers)
                {
                    // Each layer is tried on its own, so an exception while deleting one layer is
                    // logged and the remaining layers are still processed.
                    try
                    {
                        //记录是否已删除掉这个图层
                        if (already_delete_layers.Contains(layerName.ToUpper()))
                        {
                            // Skips a name whose upper-case form is recorded in
                            // already_delete_layers.
                            continue;
                        }
                        // DeleteLayer is called before the OR. It therefore runs for every name
                        // even when has_deleted is already true, and an earlier true is never
                        // lost.
                        has_deleted = DwgHelper.DeleteLayer(db, trans, layerName) || has_deleted;
                    }
                    catch (System.Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
            }//lock
            // True if any entity was erased or any DeleteLayer call returned true.
            return has_deleted;
        }
        #endregion


        #region DWG信息

        /// <summary>
        /// 获取CAD绘图文件的"布局空间"(当前激活的)
        /// </summary>
        /// <returns>"布局空间"(当前激活的)</returns>
        public static Layout GetCurrentLayout()
        {
            // This lock takes no argument. The layout comes from whatever document is active at
            // call time, and GetLayout returns null when there is no active document.
            lock (DwgLocker.GetGlobalLocker())
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = acadApp.DocumentManager.MdiActiveDocument;
                return DwgHelper.GetLayout(doc);
            }
        }
        /// <summary>
        /// 获取CAD绘图文件的"布局空间"(当前激活的)
        /// </summary>
        /// <param name="arxDoc">文档对象</param>
        /// <returns>"布局空间"(当前激活的)</returns>
        public static Layout GetLayout(Autodesk.AutoCAD.ApplicationServices.Document arxDoc)
        {
            // A null document gives null without locking.
            if (arxDoc == null)
            {
                return null;
            }
            // The global lock is taken first and is held while the DwgLocker and the transaction
            // are open.
            lock (DwgLocker.GetGlobalLocker(arxDoc))
            {
                Layout result = null;
                using (DwgLocker locker = new DwgLocker(arxDoc))
                {
                    using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, locker))
                    {
                        try
                        {
                            // The layout is read from the database of arxDoc, not from the active document.
                            // The lock and transaction only cover the document that was passed in.
                            Database db = arxDoc.Database;
                            // The block table is read to find the block record that owns the
                            // layout.
                            BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            // TileMode true means model space is showing, so its layout is used.
                            // Otherwise the paper space block, which belongs to the active paper
                            // layout, is used.
                            ObjectId spaceId = db.TileMode ? bt[BlockTableRecord.ModelSpace] : bt[BlockTableRecord.PaperSpace];
                            BlockTableRecord spaceBtr = trans.GetObject(spaceId, OpenMode.ForRead) as BlockTableRecord;
                            // Each space's block record carries the id of its Layout object.
                            ObjectId layoutId = spaceBtr.LayoutId;
                            // ObjectId.GetObject opens through the database's top transaction
                            // rather than through trans directly.
                            result = layoutId.GetObject(OpenMode.ForRead) as Layout;
                        }
                        finally
                        {
                            // Committed in finally, so the transaction is closed even if a lookup
                            // throws.
                            trans.Commit();
                        }
                    }
                }
                // The Layout is handed back after its transaction has been committed.
                return result;
            }
        }
        /// <summary>
        /// 获取CAD绘图文件的"布局空间"(当前激活的)
        /// </summary>
        /// <param name="dwgFilePath">DWG绘图文件路径</param>
        /// <returns>"布局空间"(当前激活的)</returns>
        public static Layout GetLayout(string dwgFilePath)
        {
            // Locks on the path, then resolves the open document. If that document is null,
            // GetLayout returns null.
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = GetArxDocument(dwgFilePath);
                return DwgHelper.GetLayout(doc);
            }
        }
        #endregion
        #region 获取DWG信息
        /// <summary>
        /// 导出Dwg中指定图层下的所有多段线或椭圆形状，将多段线或椭圆以[DataTable]形式返回
        /// </summary>
        /// <param name="dwgFilePath">DWG绘图文件路径</param>
        /// <param name="layers">DWG绘图文件中的图层名称列表</param>
        /// <returns>保存多段线或椭圆DataTable对象</returns>
        public static System.Data.DataTable GetPolylines(string dwgFilePath, List<string> layers)
        {
            // Builds a table with one row for each polyline or ellipse on the requested layers.
            // Each row holds the layer name, handle, region id, type name, and the min and max
            // corners as double arrays.
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                // Set by GetDatabase to tell whether the database came from outside the opened
                // documents, in which case this method must dispose it.
                bool is_not_match_opened_doc = false;
                var list = new System.Data.DataTable();
                list.Columns.Add("图层名称", typeof(System.String));
                //对象句柄
                list.Columns.Add("ID", typeof(System.Int64));
                //区域ID
                list.Columns.Add("区域ID", typeof(System.Int64));
                list.Columns.Add("POLYLINE_TYPE", typeof(System.String));
                //左下点
                list.Columns.Add("MIN_POINT", typeof(double[]));
                //右上点
                list.Columns.Add("MAX_POINT", typeof(double[]));
                Database acad_db = GetDatabase(dwgFilePath, out is_not_match_opened_doc, false);
                if (acad_db == null)
                {
                    // Returns null, not an empty table, when no database can be obtained for the
                    // path.
                    return null;
                }
                try
                {
                    DwgHelper.GetEntityRecords(dwgFilePath, acad_db, OpenMode.ForRead, false, (btId, entId, entity) =>
                    {
                        bool success = false;
                        Polyline polyLine = entity as Polyline;
                        Ellipse ellipse = entity as Ellipse;
                        // Only Polyline and Ellipse are kept. Polyline here is the lightweight
                        // polyline, so Polyline2d and Polyline3d are skipped.
                        if (polyLine == null && ellipse == null)
                        {
                            return success;
                        }
                        // Extents are computed for every polyline and ellipse, before the layer
                        // test.
                        Extents3d exts = DwgHelper.GetExtents3d(entity);
                        foreach (var layerName in layers)
                        {
                            // Both comparisons ignore case. The first matching name adds one row
                            // and breaks, so a name repeated in layers never adds a second row for
                            // the same entity.
                            if (entity.Layer.Equals(layerName, StringComparison.OrdinalIgnoreCase) ||
                                entity.Layer.Equals(layerName.ToUpper(), StringComparison.OrdinalIgnoreCase))
                            {
                                System.Data.DataRow row = list.NewRow();
                                //对象名称
                                row["图层名称"] = entity.Layer;
                                row["POLYLINE_TYPE"] = entity.GetType().Name;
                                //对象句柄
                                row["ID"] = entity.Handle.Value;
                                //区域ID
                                row["区域ID"] = CadUtility.GetRegionId(entity);
                                //左下
                                row["MIN_POINT"] = exts.MinPoint.ToArray();
                                //右上
                                row["MAX_POINT"] = exts.MaxPoint.ToArray();
                                list.Rows.Add(row);
                                success = true;
                                break;
                            }
                        }
                        return success;
                    });
                }
                finally
                {
                    // The database is disposed only when it did not belong to an already open
                    // document. An open document's database stays with that document.
                    if (is_not_match_opened_doc && acad_db != null)
                    {
                        acad_db.Dispose();
                    }
                }
                return list;
            }
        }
        #endregion
        /// <summary>
        /// 获取指定文本对象的每行文本
        /// </summary>
        /// <param name="textString">多行文本表达式</param>
        /// <returns>每行文本数组。</returns>
        public static string GetTextContents(string textString)
        {
            // Returns null for null or empty input. Otherwise a temporary MText is given the
            // formatted string, GetMTextText extracts the text from it, and ResetText cleans the
            // result before it is trimmed.
            string result = null;
            if (string.IsNullOrEmpty(textString))
            {
                return result;
            }
            using (MText mtext = new MText())
            {
                mtext.Contents = textString;
                result = GetMTextText(mtext);
                mtext.Dispose();
            }
            // ResetText turns a null result into an empty string, so Trim always gets a string.
            return DwgHelper.ResetText(result).Trim();
        }
        /// <summary>
        /// 重置文本。
        /// </summary>
        /// <param name="fileName">文字字符串。</param>
        /// <returns>重置后文本。</returns>
        public static string ResetText(string fileName)
        {
            // Null or empty input returns string.Empty rather than null.
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            // Removes every occurrence of the four characters backslash, quote, backslash, quote,
            // and leaves the rest of the text as it is.
            return fileName.Replace("\\\"\\\"", "");
        }
        #region 对齐点计算

        /// <summary>
        /// 计算中心点
        /// </summary>
        /// <param name="attachmentPoint">附着类型</param>
        /// <param name="baseStartLocation">图块左下点坐标</param>
        /// <param name="baseEndLocation">图块右上点坐标</param>
        /// <returns>
        /// 图块对齐点坐标数组,即double[]{X Y Z}
        /// </returns>
        public static double[] GetAttachmentPoint(AttachmentPoint attachmentPoint, double[] baseStartLocation, double[] baseEndLocation)
        {
            // Any attachment point other than the three handled here leaves x and y at 0 and
            // returns {0, 0, 0}.
            double x = 0;
            double y = 0;
            //中心对齐
            if (attachmentPoint == AttachmentPoint.MiddleCenter)
            {
                // The half span is added to the start point, so the start must be the lower-left
                // corner. For example, start (0,0) and end (10,4) give (5,2,0).
                x = baseStartLocation[0] + (Math.Abs((baseEndLocation[0] - baseStartLocation[0])) / 2);
                y = baseStartLocation[1] + (Math.Abs((baseEndLocation[1] - baseStartLocation[1])) / 2);
            }
            //left left
            else if (attachmentPoint == AttachmentPoint.MiddleLeft)
            {
                // Left edge: X is taken from the start point, and Y is the vertical middle. With
                // (0,0) and (10,4) the result is (0,2,0).
                x = baseStartLocation[0];
                y = baseStartLocation[1] + (Math.Abs((baseEndLocation[1] - baseStartLocation[1])) / 2);
            }
            //right right
            else if (attachmentPoint == AttachmentPoint.MiddleRight)
            {
                // Right edge: X is taken from the end point. With (0,0) and (10,4) the result is
                // (10,2,0).
                x = baseEndLocation[0];
                y = baseStartLocation[1] + (Math.Abs((baseEndLocation[1] - baseStartLocation[1])) / 2);
            }
            // Z is always 0, whatever Z the inputs carry.
            double[] pt = { x, y, 0 };
            return pt;
        }

        #endregion
        /// <summary>
        /// 获取"布局空间"
        /// </summary>
        /// <param name="acadDoc"> DWG对象</param>
        /// <param name="name">布局="图纸空间名称"</param>
        /// <returns>布局</returns>
        public static Autodesk.AutoCAD.Interop.Common.AcadLayout GetAcadLayout(Autodesk.AutoCAD.Interop.AcadDocument acadDoc, string name)
        {
            // Walks the COM Layouts collection and returns the first layout whose name matches,
            // ignoring case. Returns null when none matches.
            foreach (Autodesk.AutoCAD.Interop.Common.AcadLayout layout in acadDoc.Layouts)
            {
                if (string.Equals(name, layout.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return layout;
                }
            }
            return null;
        }
        /// <summary>
        /// 获取"布局空间"
        /// </summary>
        /// <param name="dwgFilePath">dwg文件路径</param>
        /// <returns>"布局空间"名字列表</returns>
        public static List<string> GetLayoutSpaces(string dwgFilePath)
        {
            // A path that yields no AcadDocument gives an empty list instead of null.
            Autodesk.AutoCAD.Interop.AcadDocument acadDoc = GetAcadDocument(dwgFilePath);
            if (acadDoc == null)
            {
                return new List<string>();
            }
            return DwgHelper.GetLayoutSpaces(acadDoc);
        }
        /// <summary>
        /// 判断是否存在"布局空间"
        /// </summary>
        /// <param name="name">布局="图纸空间名称"</param>
        /// <returns>布局</returns>
        public static bool ExistsLayoutSpace(string dwgFilePath, string name)
        {
            // List.Contains is case-sensitive, unlike GetAcadLayout. For example, "layout1" is not
            // found when the drawing has "Layout1".
            List<string> layoutNames = DwgHelper.GetLayoutSpaces(dwgFilePath);
            return layoutNames.Contains(name);
        }
        /// <summary>
        /// 获取"布局空间"
        /// </summary>
        /// <param name="acadDoc">DWG对象</param>
        /// <returns>"布局空间"名字列表</returns>
        public static List<string> GetLayoutSpaces(Autodesk.AutoCAD.Interop.AcadDocument acadDoc)
        {
            // The locker is keyed on the document's full path and held while the layout names are
            // read.
            using (DwgLocker dwgLocker = new DwgLocker(acadDoc.FullName))
            {
                List<string> names = new List<string>();
                foreach (Autodesk.AutoCAD.Interop.Common.AcadLayout layout in acadDoc.Layouts)
                {
                    names.Add(layout.Name);
                }
                return names;
            }
        }
        /// <summary>
        /// 修改文件的"布局空间"
        /// </summary>
        /// <param name="dwgFilePath">dwg文件路径</param>
        /// <param name="name">布局="图纸空间名称"</param>
        public static void SetCurrentSpace(string dwgFilePath, string name)
        {
            // The document is activated before the COM document is fetched and its layout
            // switched, all while the path locker is held.
            using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
            {
                CadUtility.ActivateDocument(dwgFilePath);
                Autodesk.AutoCAD.Interop.AcadDocument acadDoc = GetAcadDocument(dwgFilePath);
                if (acadDoc != null)
                {
                    Autodesk.AutoCAD.Interop.Common.AcadLayout layout = DwgHelper.GetAcadLayout(acadDoc, name);
                    // The layout is assigned only when a match exists and differs from the active
                    // one. An unknown name leaves the drawing unchanged.
                    if (layout != null && acadDoc.ActiveLayout != layout)
                    {
                        acadDoc.ActiveLayout = layout;
                    }
                }
            }
        }

        #region 颜色
        /// <summary>
        /// 根据颜色名称，获取颜色
        /// </summary>
        /// <param name="colorName">颜色名称</param>
        /// <returns></returns>
        public static Autodesk.AutoCAD.Interop.Common.AcColor GetColor(string colorName)
        {
            // Only exact names match. Any other name, including null, falls through to red.
            switch (colorName)
            {
                case "蓝":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acBlue;
                case "黑":
                    // This name maps to ByLayer, not to a fixed color.
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acByLayer;
                case "青":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acCyan;
                case "绿":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acGreen;
                case "品红":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acMagenta;
                case "红":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acRed;
                case "白":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acWhite;
                case "黄":
                    return Autodesk.AutoCAD.Interop.Common.AcColor.acYellow;
            }
            return Autodesk.AutoCAD.Interop.Common.AcColor.acRed;//红色
        }
        #endregion

        #region Exception
        /// <summary>
        /// Always throws. The new message depends only on whether the original message contains
        /// "erased" (case-sensitive), and the original exception is not attached as an inner
        /// exception.
        /// </summary>
        public static void ThrowDbException(System.Exception ex)
        {
            string message = ex.Message;
            if (message.Contains("erased"))
            {
                message = "当前文档无效，请先闭该文档，再操作！";
            }
            else
            {
                message = "当前文档无效！";
            }
            throw new System.Exception(message);
        }
        #endregion
        #region 范围运算
        /// <summary>
        /// 判断查找实体是否在给定范围内
        /// </summary>
        /// <param name="entity">查找实体</param>
        /// <param name="inner_point">给出范围</param>
        /// <returns>是，返回true；不是，返回false</returns>
        public static bool ContainsPoint(Entity entity, Point3d inner_point)
        {
            // Tests the point against the entity's axis-aligned bounding box, not against its
            // actual outline.
            Extents3d exts = DwgHelper.GetExtents3d(entity);
            return DwgHelper.ContainsPoint(exts, inner_point);
        }

        /// <summary>
        /// 判断给定的范围是否在设定的线框内
        /// </summary>
        /// <param name="outer_exts">设定的线框</param>
        /// <param name="inner_exts">给定的范围</param>
        /// <returns>是，返回true；不是，返回false</returns>
        public static bool ContainsExtents(Extents3d outer_exts, Extents3d inner_exts)
        {
            // Both boxes are axis-aligned, so the inner box is inside when both of its corners
            // are. For example, outer (0,0)-(10,10) holds (2,2)-(5,5) but not (2,2)-(12,5).
            return DwgHelper.ContainsPoint(outer_exts, inner_exts.MinPoint) && DwgHelper.ContainsPoint(outer_exts, inner_exts.MaxPoint);
        }

        /// <summary>
        /// 判断查找实体是否在给定范围内
        /// </summary>
        /// <param name="outer_exts">设定的线框</param>
        /// <param name="inner_point">给出范围</param>
        /// <returns>是，返回true；不是，返回false</returns>
        public static bool ContainsPoint(Extents3d outer_exts, Point3d inner_point)
        {
            return DwgHelper.ContainTheLocation(outer_exts.MinPoint.ToArray(), outer_exts.MaxPoint.ToArray(), inner_point.ToArray());
        }

        /// <summary>
        /// 判断点列表是否有一个在线框中
        /// </summary>
        /// <param name="exts">线框</param>
        /// <param name="points">点集</param>
        /// <returns>是，返回true；不是，返回false</returns>
        public static bool ContainsAnyPoint(Extents3d exts, List<double[]> points)
        {
            // An empty list returns false. The loop stops at the first point that falls inside.
            bool result = false;
            foreach (var pt in points)
            {
                // Each array is turned into a Point3d, so it must hold X, Y and Z.
                if (DwgHelper.ContainsPoint(exts, new Autodesk.AutoCAD.Geometry.Point3d(pt)))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        #endregion
        #region GetExtents3d

        /// <summary>
        /// 获取实体的Extents3d
        /// </summary>
        /// <param name="ent">实体</param>
        /// <returns>实体的Extents3d</returns>
        public static Extents3d GetExtents3d(Entity ent)
        {
            // The null is cast so that the overload taking a DataRow is chosen.
            return DwgHelper.GetExtents3d(ent, (System.Data.DataRow)null);
        }
        /// <summary>
        /// 获取文本的最大Extents
        /// </summary>
        /// <param name="ent">实体</param>
        /// <returns>文字的最大Extents</returns>
        public static Extents3d GetTextExtents(Entity ent)
        {
            // Only MText and DBText are handled. Any other entity gets a default Extents3d.
            if (ent is MText)
            {
                return DwgHelper.GetMTextExtents(ent as MText);
            }
            else if (ent is DBText)
            {
                return DwgHelper.GetDBTextExtents(ent as DBText);
            }
            else
            {
                return new Extents3d();
            }
        }
        /// <summary>
        /// 获取单行文本的最大Extents
        /// </summary>
        /// <param name="dbText">单行文本对象</param>
        /// <returns>单行文本的最大Extents</returns>
        public static Extents3d GetDBTextExtents(DBText dbText)
        {
            try
            {
                // Null text counts as empty, which gives a box of zero width.
                string textString = dbText.TextString == null ? string.Empty : dbText.TextString;
                // Width is estimated as Height times character count. With AlignmentPoint
                // (100,50), Height 2.5 and "ABCD", the half width is 5, giving
                // (95,48.75)-(105,51.25).
                if (dbText.HorizontalMode == TextHorizontalMode.TextMid)
                {
                    return new Extents3d(new Point3d(dbText.AlignmentPoint.X - dbText.Height * textString.Length / 2,
                                                              dbText.AlignmentPoint.Y - dbText.Height / 2,
                                                              0),
                                       new Point3d(dbText.AlignmentPoint.X + dbText.Height * textString.Length / 2,
                                                              dbText.AlignmentPoint.Y + dbText.Height / 2,
                                                              0));
                }
                else if (dbText.HorizontalMode == TextHorizontalMode.TextCenter)
                {
                    // Centered horizontally on AlignmentPoint, with the baseline at its Y, so the
                    // box rises one Height above it.
                    return new Extents3d(new Point3d(dbText.AlignmentPoint.X - dbText.Height * textString.Length / 2,
                                                              dbText.AlignmentPoint.Y,
                                                              0),
                                       new Point3d(dbText.AlignmentPoint.X + dbText.Height * textString.Length / 2,
                                                              dbText.AlignmentPoint.Y + dbText.Height,
                                                              0));
                }
                else if (dbText.HorizontalMode == TextHorizontalMode.TextLeft)
                {
                    // Left-aligned text starts at Position, which becomes the lower-left corner of
                    // the box.
                    return new Extents3d(new Point3d(dbText.Position.X,
                                                              dbText.Position.Y,
                                                              0),
                                       new Point3d(dbText.Position.X + dbText.Height * textString.Length,
                                                              dbText.Position.Y + dbText.Height,
                                                              0));
                }
                else if (dbText.HorizontalMode == TextHorizontalMode.TextRight)
                {
                    // In right alignment the text ends at AlignmentPoint, so the box extends
                    // one width to its left and rises by one Height.
                    return new Extents3d(new Point3d(dbText.AlignmentPoint.X - dbText.Height * textString.Length,
                            dbText.AlignmentPoint.Y,
                            0),
                       new Point3d(dbText.AlignmentPoint.X,
                            dbText.AlignmentPoint.Y + dbText.Height,
                            0));
                }
                else
                {
                    // Every other horizontal mode centers the estimated box on Position in both
                    // directions.
                    return new Extents3d(new Point3d(dbText.Position.X - dbText.Height * textString.Length / 2,
                                                              dbText.Position.Y - dbText.Height / 2,
                                                              0),
                                       new Point3d(dbText.Position.X + dbText.Height * textString.Length / 2,
                                                              dbText.Position.Y + dbText.Height / 2,
                                                              0));
                }
            }
            catch (System.Exception)
            {
                // If reading any text property throws, the entity's own GeometricExtents are
                // returned instead.
                return dbText.GeometricExtents;
            }
        }
        #endregion
    }
}
