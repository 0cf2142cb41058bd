/*
 * Provides drawing helpers that work on AutoCAD entities and drawing files: extents of MText and
 * of entities, reading all text in a drawing into a DataTable, reading header extents and base
 * point, copying filtered entities between drawings, appending lines, converting ObjectIds to and
 * from long values, and small checks on text and entity types. The file-level operations follow
 * one pattern: they lock on the object DwgLocker.GetGlobalLocker returns for the path, obtain the
 * database through GetDatabase, and do the work in a DwgTransaction tied to a DwgLocker. They
 * commit in a finally block and dispose the database only when GetDatabase reported it as newly
 * opened through isNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.UI;
using Dt = System.Data;
using System.Data;
using System.IO;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;
using adsk = Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using acCapp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Interop.Common;
using AcInterop = Autodesk.AutoCAD.Interop;
using AcInteropCommon = Autodesk.AutoCAD.Interop.Common;


namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        #region 获取实体范围

        /// <summary>
        /// Builds a flat box at Z = 0 from Location, Width and ActualHeight, placed by the
        /// attachment point, instead of asking AutoCAD for geometry. Example: TopLeft at (10,20)
        /// with width 30 and height 5 gives (10,15)-(40,20). The Z of Location is dropped. If
        /// reading any of these properties throws, the catch falls back to GeometricExtents.
        /// </summary>
        public static Extents3d GetMTextExtents(MText mText)
        {
            
            try
            {
               
                // The location is the box centre: at (0,0) with width 30 and height 6 the box is
                // (-15,-3)-(15,3).
                if (mText.Attachment == AttachmentPoint.MiddleCenter
                    || mText.Attachment == AttachmentPoint.MiddleMid
                    || mText.Attachment == AttachmentPoint.MiddleAlign
                    || mText.Attachment == AttachmentPoint.MiddleFit
                    )
                {
                    return new Extents3d(
                        new Point3d(mText.Location.X - mText.Width / 2.0, mText.Location.Y - mText.ActualHeight / 2.0, 0),
                        new Point3d(mText.Location.X + mText.Width / 2.0, mText.Location.Y + mText.ActualHeight / 2.0, 0));
                }
                else if (mText.Attachment == AttachmentPoint.TopCenter
                    || mText.Attachment == AttachmentPoint.TopMid
                    || mText.Attachment == AttachmentPoint.TopAlign
                    || mText.Attachment == AttachmentPoint.TopFit)
                {

                    // The location is the midpoint of the top edge, so the box hangs down by the
                    // full ActualHeight.
                    return new Extents3d(
                        new Point3d(mText.Location.X - mText.Width / 2.0, mText.Location.Y - mText.ActualHeight, 0),
                        new Point3d(mText.Location.X + mText.Width / 2.0, mText.Location.Y, 0));
                }
                else if (mText.Attachment == AttachmentPoint.BottomCenter
                    || mText.Attachment == AttachmentPoint.BottomMid
                    || mText.Attachment == AttachmentPoint.BottomAlign
                    || mText.Attachment == AttachmentPoint.BottomFit)
                {

                    // The location is the midpoint of the bottom edge, so the box rises by the
                    // full ActualHeight.
                    return new Extents3d(
                        new Point3d(mText.Location.X - mText.Width / 2.0, mText.Location.Y, 0),
                        new Point3d(mText.Location.X + mText.Width / 2.0, mText.Location.Y + mText.ActualHeight, 0));
                }
                else if (mText.Attachment == AttachmentPoint.TopLeft)
                {
                    return new Extents3d(
                        new Point3d(mText.Location.X, mText.Location.Y - mText.ActualHeight, 0),
                        new Point3d(mText.Location.X + mText.Width, mText.Location.Y, 0));
                }
                else if (mText.Attachment == AttachmentPoint.MiddleLeft
                    || mText.Attachment == AttachmentPoint.BaseCenter
                    || mText.Attachment == AttachmentPoint.BaseAlign
                    || mText.Attachment == AttachmentPoint.BaseMid
                    || mText.Attachment == AttachmentPoint.BaseFit
                    )
                {

                    // Each attachment in this group is treated as the middle of the left edge: at
                    // (0,0) with width 30 and height 6 the box is (0,-3)-(30,3).
                    return new Extents3d(
                        new Point3d(mText.Location.X, mText.Location.Y - mText.ActualHeight / 2.0, 0),
                        new Point3d(mText.Location.X + mText.Width, mText.Location.Y + mText.ActualHeight / 2.0, 0));
                }
                else if (mText.Attachment == AttachmentPoint.BottomLeft
                    || mText.Attachment == AttachmentPoint.BaseLeft)
                {
                    // The location is the lower-left corner, so the box grows right and up.
                    return new Extents3d(
                       new Point3d(mText.Location.X, mText.Location.Y, 0),
                       new Point3d(mText.Location.X + mText.Width, mText.Location.Y + mText.ActualHeight, 0));
                }
                else if (mText.Attachment == AttachmentPoint.TopRight)
                {
                    // The location is the top-right corner, so the box grows left and down.
                    return new Extents3d(
                       new Point3d(mText.Location.X - mText.Width, mText.Location.Y - mText.ActualHeight, 0),
                       new Point3d(mText.Location.X, mText.Location.Y, 0));
                }
                else if (mText.Attachment == AttachmentPoint.MiddleRight)
                {
                    // The location is the middle of the right edge: at (0,0) with width 30 and
                    // height 6 the box is (-30,-3)-(0,3).
                    return new Extents3d(
                       new Point3d(mText.Location.X - mText.Width, mText.Location.Y - mText.ActualHeight / 2.0, 0),
                       new Point3d(mText.Location.X, mText.Location.Y + mText.ActualHeight / 2.0, 0));
                }
                else if (mText.Attachment
                    == AttachmentPoint.BottomRight
                    || mText.Attachment == AttachmentPoint.BaseRight)
                {
                    // The location is the bottom-right corner, so the box grows left and up.
                    return new Extents3d(
                       new Point3d(mText.Location.X - mText.Width, mText.Location.Y, 0),
                       new Point3d(mText.Location.X, mText.Location.Y + mText.ActualHeight, 0));
                }
                else
                {
                    // Any attachment value not matched above gets the same centred box as the
                    // middle group.
                    return new Extents3d(
                        new Point3d(mText.Location.X - mText.Width / 2.0, mText.Location.Y - mText.ActualHeight / 2.0, 0),
                        new Point3d(mText.Location.X + mText.Width / 2.0, mText.Location.Y + mText.ActualHeight / 2.0, 0));
                }


            }
            catch (System.Exception ex)
            {
                // Falls back to AutoCAD's computed extents. If that property also throws, the
                // exception leaves this method.
                return mText.GeometricExtents;
            }
        }

        /// <summary>
        /// Returns the given extents as they are. GetExtents3d sends the best-fit block extents
        /// through here before returning them.
        /// </summary>
        public static Extents3d CheckExtents3d(Entity entity, Extents3d ext)
        {
            return ext;
        }

        /// <summary>
        /// 获得指定实体的范围
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static Extents3d GetExtents3d(Entity entity, System.Data.DataRow dwgRow = null)
        {


            // Serialises extent queries on the same entity by locking on the object that
            // DwgLocker.GetGlobalLocker returns for it.
            lock (DwgLocker.GetGlobalLocker(entity))
            {
                // The default value is what a non-block entity gets back when its extents cannot
                // be computed.
                Extents3d ext = new Extents3d();
                BlockReference blkRef = entity is BlockReference ? entity as BlockReference : null;

                if (blkRef == null)  // 非图块
                {
                    try
                    {
                        // GeometricExtents can throw, for example for an entity with no geometry.
                        // The error is logged and the default extents are returned, so the
                        // non-block path never throws to the caller.
                        ext = entity.GeometricExtents;
                    }
                    catch (System.Exception ex)
                    {
                        Log.Write(ex);
                    }

                    return ext;
                }
                else // 图块
                {
                    // Uses cached corners from the row only when the row's table has the min-point
                    // column and both cells hold double arrays. In that case the entity itself is
                    // not queried at all.
                    if (dwgRow != null
                        && dwgRow.Table.Columns.Contains(EntityProperty.BLK_MinPoint_ARY))
                    {
                        double[] lowerleft = dwgRow[EntityProperty.BLK_MinPoint_ARY] as double[];
                        double[] topright = dwgRow[EntityProperty.BLK_MaxPoint_ARY] as double[];
                        if (lowerleft != null && topright != null)
                        {
                            // Point3d built from a double array expects three coordinates in X, Y,
                            // Z order.
                            ext = new Extents3d(new Point3d(lowerleft), new Point3d(topright));
                            return ext;
                        }
                    }

                    try
                    {
                        // Best-fit extents of the block reference. This is the normal path for
                        // blocks when no cached row is given.
                        ext = blkRef.GeometryExtentsBestFit();
                        return CheckExtents3d(entity, ext);
                    }
                    catch (System.Exception e)
                    {
                        // Second attempt after the managed call failed: ask the COM block
                        // reference for its bounding box.
                        object pMin = null, pMax = null;
                        try
                        {
                            // Anything the COM lookup or GetBoundingBox throws is swallowed, so
                            // the outcome depends only on whether both corners were filled.
                            AcInteropCommon.AcadBlockReference ent =
                                GetAcadEntity(blkRef) as AcadBlockReference;
                            if (ent != null)
                            {
                                ent.GetBoundingBox(out pMin, out pMax);
                            }
                        }
                        catch
                        {
                        }

                        // Both corners are needed. Otherwise the original managed exception is
                        // rethrown, so unlike non-blocks, a block whose extents fail twice makes
                        // this method throw.
                        if (pMin != null && pMax != null)
                        {
                            ext = new Extents3d(
                                new Point3d(pMin as double[]), new Point3d(pMax as double[]));
                        }
                        else
                        {
                            throw e;
                        }
                    }

                    return ext;
                }
            }
        }

        /// <summary>
        /// 获得指定实体的范围
        /// </summary>
        /// <param name="entity"></param>
        public static void GetExtents3d(Entity entity,out object minPoint,out object maxPoint)
        {

            // No DataRow is passed, so blocks always take the best-fit or COM path. The min and
            // max corners are handed back as arrays produced by ToArray.
            Extents3d ext = GetExtents3d(entity);
            Point3d p1 = ext.MinPoint;
            Point3d p2 = ext.MaxPoint;

            minPoint = p1.ToArray();
            maxPoint = p2.ToArray();
        }

        #endregion

        #region 获得文字

        /// <summary>
        /// 获得dwg文件中所有文字（包括图块文字）
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetDWGAllText(string dwgFilePath)
        {
            // Returns a table with four columns, but each row fills only words and layer; align
            // and belong stay DBNull. Returns null when the database cannot be obtained or
            // anything throws.
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add("words", typeof(string));
                dt.Columns.Add("layer", typeof(string));
                dt.Columns.Add("align", typeof(bool));
                dt.Columns.Add("belong", typeof(string));
                try
                {
                    CadUtility.Cancel();
                    // Taking the same lock again is allowed because C# lock is re-entrant on the
                    // same thread.
                    lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                    {
                        bool isNew = false;
                        // isNew says whether this call opened the database and so must dispose it
                        // afterwards.
                        Database db = GetDatabase(dwgFilePath, out isNew, false);
                        if (db == null) return null;

                        using (var flocker = new DwgLocker(dwgFilePath))
                        {
                            using (var trans = new DwgTransaction(db, flocker))
                            {
                                try
                                {
                                    // The callback returns false for records that are neither
                                    // Text, MText nor a block reference. It adds rows for the
                                    // others and then returns null.
                                    GetEntityRecords(dwgFilePath, db, trans, OpenMode.ForRead,
                                        false, true,
                                         (record, entityTrans) =>
                                         {
                                             if (record.Type != ObjectType.Text
                                                 && record.Type != ObjectType.MText
                                                 && !record.IsBlockref)
                                             {
                                                 return false;
                                             }
                                             else if (record.IsBlockref)
                                             {
                                                 // The reference is opened so its block definition
                                                 // can be reached. The finally block closes it even
                                                 // if reading the definition fails.
                                                 record.OpenEntity(entityTrans, OpenMode.ForRead);
                                                 try
                                                 {
                                                     BlockReference blockRef = record.CadEntity as BlockReference;
                                                     if (blockRef != null)
                                                     {
                                                         BlockTableRecord btr = entityTrans.GetObject(
                                                             blockRef.BlockTableRecord, OpenMode.ForRead)
                                                             as BlockTableRecord;
                                                         // Only explodable definitions are scanned, and only
                                                         // one level deep. Entities inside nested block
                                                         // references are not read. Attribute definitions
                                                         // derive from DBText, so their default TextString is
                                                         // picked up here.
                                                         if (btr != null && btr.Explodable)
                                                         {
                                                             foreach (ObjectId entId in btr)
                                                             {
                                                                 Entity entity =
                                                                     entityTrans.GetObject(entId, OpenMode.ForRead) as Entity;
                                                                 if (entity == null) continue;

                                                                 if (entity is DBText)
                                                                 {
                                                                     var value = (entity as DBText).TextString;
                                                                     // The layer stored is the block reference's layer,
                                                                     // not the layer of the text inside the definition.
                                                                     dt.Rows.Add(value, record.Layer);
                                                                 }
                                                                 else if (entity is MText)
                                                                 {
                                                                     string value
                                                                         = (entity as MText).Contents;
                                                                     // \P is the MText paragraph break, so it becomes a
                                                                     // newline, and the grouping braces are dropped.
                                                                     // Other inline codes stay: Contents {\Labc}\Pdef
                                                                     // becomes \Labc, newline, def.
                                                                     value = value.Replace(@"\P", "\n")
                                                                         .Replace("{", "")
                                                                         .Replace("}", "");

                                                                     dt.Rows.Add(value, record.Layer);
                                                                 }

                                                             }
                                                         }

                                                     }
                                                 }
                                                 finally
                                                 {
                                                     record.CloseEntity();
                                                 }
                                             }
                                             else if (record.Type == ObjectType.Text)
                                             {
                                                 // Top-level Text and MText use the record's own Text
                                                 // value rather than opening the entity.
                                                 dt.Rows.Add(record.Text, record.Layer);
                                             }
                                             else if (record.Type == ObjectType.MText)
                                             {
                                                 dt.Rows.Add(record.Text, record.Layer);
                                             }

                                             return null;
                                         });
                                }

                                finally
                                {
                                    try
                                    {
                                        // The commit and the dispose run even when the scan threw.
                                        // Their own errors are swallowed, so the table filled so
                                        // far is still returned.
                                        trans.Commit();

                                        if (isNew && db != null)
                                        {
                                            db.Dispose();
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }

                        return dt;
                    }
                }
                catch (System.Exception ex)
                {
                    // Every failure turns into null, so callers must tell null apart from an empty
                    // table.
                    return null;
                }
            }
        }


        #endregion

        #region 获得Dwg图纸信息

        /// <summary>
        /// Reads the EXTMIN and EXTMAX header values stored in the drawing rather than measuring
        /// its entities. No path lock is taken here. A null database from GetDatabase makes the
        /// header read throw.
        /// </summary>
        public static Extents3d GetDwgExtents3d(string dwgfilepath)
        {
            bool isNew = false;
            Database db = GetDatabase(dwgfilepath, out isNew, false);
            Extents3d ext = new Extents3d(db.Extmin, db.Extmax);

            if (isNew && db != null)
            {
                db.Dispose();
            }

            return ext;
        }

        /// <summary>
        /// Returns the drawing's INSBASE insertion base point as a three-element array, disposing
        /// the database only if this call opened it.
        /// </summary>
        public static double[] GetDwgBasePoint(string dwgfilepath)
        {
            bool isNew = false;
            Database db = GetDatabase(dwgfilepath, out isNew, false);
            Point3d pnt = db.Insbase;

            if (isNew && db != null)
            {
                db.Dispose();
            }

            return pnt.ToArray();
        }

        #endregion

        #region CAD对象操作
        /// <summary>
        /// 从指定图纸复制对象到另一张图纸
        /// </summary>
        /// <param name="dwgfilepath_src"></param>
        /// <param name="dwgfilepath_dest"></param>
        public static int CopyEntities(string dwgfilepath_src, string dwgfilepath_dest, bool autoSave_dest)
        {
            // No layer filter, layer remapping, layer deletion, check-point sync or low-version
            // save. Saving depends on autoSave_dest.
            return CopyEntities(dwgfilepath_src, dwgfilepath_dest, null, null, null, autoSave_dest, false, null);
        }

        public static int CopyEntities(string dwgfilepath_src, string dwgfilepath_dest, string layerPrefix, bool saveToLowVersion)
        {
            // Filters by layer and always saves the destination, optionally to a lower file
            // version.
            return CopyEntities(dwgfilepath_src, dwgfilepath_dest, layerPrefix, null, null, true, saveToLowVersion, null);
        }
        /// <summary>
        /// 从指定图纸复制对象到另一张图纸
        /// </summary>
        /// <param name="dwgfilepath_src"></param>
        /// <param name="dwgfilepath_dest"></param>
        /// <param name="layerPrefix">若不为空，指定图层添加前缀</param>
        /// <param name="autoSave_dest">自动保存到目的图纸</param>
        public static int CopyEntities(string dwgfilepath_src, string dwgfilepath_dest, string layerPrefix, Dictionary<string, string> toLayers, List<string> delLayers, bool autoSave_dest, bool saveToLowVersion,DataSet dsECheckPoints)
        {
            // Returns how many source entities were selected for cloning, or 0 when the source
            // file is missing or nothing matched. The selection is grouped by space and each group
            // is cloned into the matching destination layout. Cloned entities are then moved
            // between layers and unwanted layers and check points are removed, before both
            // transactions are committed.
            int entity_count = 0;
            

            // Only the destination path takes the global lock. The source is guarded by its own
            // DwgLocker instance below.
            lock (DwgLocker.GetGlobalLocker(dwgfilepath_dest))
            {
                //检查
                bool isNew = false;
                bool isNew_dest = false;
                // A missing source returns 0 before either drawing is opened.
                if (!File.Exists(dwgfilepath_src))
                {
                    return 0;
                }

                using (var flocker_src = new DwgLocker(dwgfilepath_src))
                {
                    using (var flocker_dest = new DwgLocker(dwgfilepath_dest))
                    {
                        bool hasEcheckEntity = false;

                        Log.Write2("CopyEntities 开始 GetDatabase");
                        Database db_src = GetDatabase(dwgfilepath_src, out isNew, true);
                        Database db_dest = GetDatabase(dwgfilepath_dest, out isNew_dest, true);
                        Log.Write2("CopyEntities 结束 GetDatabase");

                        List<string> entity_layers = new List<string>();

                        // Any layer whose lower-cased name contains this marker is never copied,
                        // even if it passes the prefix filter.
                        string echeckSuffix = EntityProperty.LayerNamePrefix_Echeck.ToLower();

                        // Lower-cased so the match ignores case. Despite the name, the test is a
                        // substring match: "ABC" selects layer "x_abc_1". Null means no layer
                        // filter at all.
                        string layerPrefix2 = string.IsNullOrEmpty(layerPrefix) ? null : layerPrefix.ToLower();
                        // Object ids keyed by the record's space name, so each group can be cloned
                        // into the destination layout of the same name.
                        Dictionary<string, ObjectIdCollection> space_copy_entities
                            = new Dictionary<string, ObjectIdCollection>();
                        using (var trans_dest = new DwgTransaction(db_dest, flocker_dest))
                        {
                            List<string> db_eCheckPoing_Names = null;
                            // Collects the distinct values of the Name column in the first table
                            // of the dataset.
                            if (dsECheckPoints != null && dsECheckPoints.Tables.Count > 0)
                            {
                                db_eCheckPoing_Names = new List<string>();
                                foreach (System.Data.DataRow row in dsECheckPoints.Tables[0].Rows)
                                {
                                    string checkName = row["Name"].ToString();
                                    if (!db_eCheckPoing_Names.Contains(checkName))
                                    {
                                        db_eCheckPoing_Names.Add(checkName);
                                    }
                                }
                            }

                            // Destination check-point names that are absent from the dataset are
                            // queued for removal. Without a dataset nothing is queued.
                            List<string> deleteECheckNames = new List<string>();
                            List<string> exists_names_dest = ECheckPoint.GetECheckNames(db_dest, trans_dest);
                            if (db_eCheckPoing_Names != null)
                            {
                                foreach (string name in exists_names_dest)
                                {
                                    if (!db_eCheckPoing_Names.Contains(name))
                                    {
                                        deleteECheckNames.Add(name);
                                    }
                                }
                            }

                        
                            using (var trans_src = new DwgTransaction(db_src, flocker_src))
                            {
                                try
                                {
                                    Log.Write2("CopyEntities 开始 GetEntityRecords");

                                    // Selects circles, points, lines, arcs, text, MText and block
                                    // references that pass the layer filters. Returning true
                                    // counts the record as copied.
                                    GetEntityRecords(dwgfilepath_src, db_src,
                                        trans_src, OpenMode.ForRead, (record, trans) =>
                                        {
                                            // 如果是BLOCKREFERENCE且块名为AreaSum_txt，则跳过
                                            if ((layerPrefix2 == null || record.Layer.ToLower().Contains(layerPrefix2))
                                                && !record.Layer.ToLower().Contains(echeckSuffix)
                                              && (record.Type == ObjectType.Circle
                                                    || record.Type == ObjectType.DbPoint
                                                    || record.Type == ObjectType.Line
                                                    || record.Type == ObjectType.Arc
                                                     || record.Type == ObjectType.Text
                                                    || record.Type == ObjectType.MText
                                                    || record.IsBlockref
                                                ))
                                            {
                                                // Blocks matched by this AreaSum_txt test are
                                                // skipped even though their layer passed the
                                                // filters.
                                                if (EntityProperty.IsEchecks_Map(EntityProperty.BLK_AreaSum_txt, record))
                                                {
                                                    return false;
                                                }

                                                // One layer name is added per entity, duplicates
                                                // included. CreateLayers later uses the list so the
                                                // destination has these layers before cloning.
                                                entity_layers.Add(record.Layer);

                                                record.OpenEntity(trans, OpenMode.ForRead);
                                                try
                                                {
                                                    string space = record.Space;

                                                    if (!space_copy_entities.ContainsKey(space))
                                                    {
                                                        space_copy_entities.Add(space, new ObjectIdCollection());
                                                    }
                                                    // Only the ObjectId is kept. The entity is opened
                                                    // just long enough to read its space and is closed
                                                    // in the finally block.
                                                    space_copy_entities[space].Add(record.AcObjectid);
                                                    entity_count++;
                                                    return true;
                                                }
                                                finally
                                                {
                                                    record.CloseEntity();
                                                }
                                            }
                                            return false;
                                        });
                                    Log.Write2("CopyEntities 结束 GetEntityRecords");

                                    // Returning here still runs the finally block below: both
                                    // transactions commit, queued check points are removed and
                                    // databases are disposed. No save happens, because the count
                                    // is 0 and hasEcheckEntity is still false.
                                    if (entity_count == 0)
                                    {
                                        return 0;
                                    }
                                    Log.Write2("CopyEntities 开始 CreateLayers");
                                    hasEcheckEntity = CreateLayers(db_dest, trans_dest, entity_layers, System.Drawing.Color.Red);
                                    Log.Write2("CopyEntities 结束 CreateLayers");

                                    //开始复制

                                    List<IdMapping> maps = new List<IdMapping>();
                                    Log.Write2("CopyEntities 开始 WblockCloneObjects 循环 block");
                                    foreach (string space in space_copy_entities.Keys)
                                    {
                                        // One IdMapping per space keeps the source-to-clone pairs
                                        // so the layer pass below can visit every clone.
                                        IdMapping map = new IdMapping();
                                        ObjectIdCollection ids = space_copy_entities[space];
                                        if (ids.Count > 0)
                                        {
                                            Layout layout = GetLayout(db_dest, trans_dest, space, true);
                                            // Ignore keeps any destination symbol record that
                                            // already has the same name, such as a layer or block
                                            // definition, instead of replacing it. The final false
                                            // asks for translation to happen now rather than
                                            // deferred.
                                            db_src.WblockCloneObjects(ids, layout.BlockTableRecordId, map, DuplicateRecordCloning.Ignore, false);
                                            maps.Add(map);
                                        }
                                    }

                                    Log.Write2("CopyEntities 结束 WblockCloneObjects");


                                    if (toLayers != null && toLayers.Count > 0)
                                    {
                                        Log.Write2("CopyEntities 开始 WblockCloneObjects 循环 toLayers");

                                        // 修改图层
                                        foreach (IdMapping map in maps)
                                        {
                                            // The mapping also holds referenced records such as
                                            // layers and block definitions. These fail the Entity
                                            // cast and are passed over.
                                            foreach (IdPair idp in map)
                                            {
                                                try
                                                {
                                                    Entity cloned = trans_dest.GetObject(
                                                        idp.Value, OpenMode.ForWrite) as Entity;

                                                    if (cloned != null
                                                        && !string.IsNullOrEmpty(cloned.Layer)
                                                        && toLayers.ContainsKey(cloned.Layer))
                                                    {
                                                        // Example: with {"A": "B"}, a clone on layer A moves
                                                        // to B. The lookup follows the comparer of the
                                                        // dictionary passed in.
                                                        cloned.Layer = toLayers[cloned.Layer];

                                                        BlockReference br = cloned as BlockReference;
                                                        if (br != null && !br.BlockTableRecord.IsNull &&
                                                            !br.BlockTableRecord.IsErased)
                                                        {
                                                            BlockTableRecord btr
                                                                = trans_dest.GetObject(br.BlockTableRecord, OpenMode.ForWrite) as
                                                                    BlockTableRecord;

                                                            // Every entity in the clone's block definition is
                                                            // moved to the reference's new layer. The definition
                                                            // is shared, so every reference to that block in the
                                                            // destination shows the change.
                                                            foreach (ObjectId objId in btr)
                                                            {
                                                                Entity ent
                                                                    = trans_dest.GetObject(objId, OpenMode.ForWrite) as Entity;
                                                                if (ent == null) continue;

                                                                ent.Layer = br.Layer;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    // A failure on one object is logged and the loop
                                                    // goes on with the next pair.
                                                    Log.Write(ex);
                                                }
                                            }

                                        }

                                        Log.Write2("CopyEntities 结束 WblockCloneObjects 循环 toLayers");
                                    }

                                    // 删除原始图层
                                    if (delLayers != null && delLayers.Count > 0)
                                    {

                                        Log.Write2("CopyEntities 开始 DeleteLayers");
                                        // Runs after remapping, so clones have already left any
                                        // layer that is deleted here.
                                        DeleteLayers(db_dest, trans_dest, delLayers); // 删除层
                                        Log.Write2("CopyEntities 结束 DeleteLayers");
                                    }
                                }
                                finally
                                {

                                    // Check points are removed even if copying failed part way.
                                    // Errors here are logged so the commits below still run.
                                    if (deleteECheckNames.Count > 0)
                                    {
                                        try
                                        {
                                            ECheckPoint.RemoveECheckPoints(db_dest, trans_dest, deleteECheckNames);
                                        }
                                        catch(System.Exception ex){
                                            Log.Write(ex);
                                        }
                                    }

                                    //提交事务
                                    trans_src.Commit();
                                    // The source transaction commits first. The destination commit
                                    // is the one that keeps the clones, layer changes and
                                    // deletions.
                                    trans_dest.Commit();

                                    // Saves only when asked and when something was copied or
                                    // CreateLayers reported check-point content.
                                    if (autoSave_dest && (hasEcheckEntity || entity_count > 0))
                                    {
                                        Log.Write2("CopyEntities 开始 保存图纸");
                                        SaveAs(db_dest, dwgfilepath_dest, saveToLowVersion);
                                        Log.Write2("CopyEntities 结束 保存图纸");
                                    }

                                    // Only databases this call opened are disposed. Drawings that
                                    // were already open stay with their owner.
                                    if (isNew && db_src != null)
                                    {
                                        db_src.Dispose();
                                    }
                                    if (isNew_dest && db_dest != null)
                                    {
                                        db_dest.Dispose();
                                    }

                                }


                            }
                        }
                    }
                }
            }
            return entity_count;
        }


        /// <summary>
        /// Pairs point1s[i] with point2s[i], so point2s must be at least as long as point1s. Each
        /// array needs at least three coordinates for Point3d. A mismatch throws before anything is
        /// appended. Empty lists end in AppendEntities without opening the drawing.
        /// </summary>
        public static void CreateLines(string dwgfilepath, List<double[]> point1s, List<double[]> point2s, bool autoSave)
        {
            lock (DwgLocker.GetGlobalLocker(dwgfilepath))
            {
                CadUtility.Cancel();

                List<Entity> entities = new List<Entity>();
                for (int i = 0; i < point1s.Count; i++)
                {
                    var ent = new Line(new Point3d(point1s[i]), new Point3d(point2s[i]));
                    entities.Add(ent);
                }

                AppendEntities(dwgfilepath, entities, autoSave);
            }
        }

        public static void AppendEntities(string dwgfilepath, List<Entity> entities, bool autoSave)
        {
            lock (DwgLocker.GetGlobalLocker(dwgfilepath))
            {
                // An empty list returns before the drawing is opened, so nothing is saved.
                if (entities.Count == 0) { return; }

                bool isNew = false;

                // 打开或创建指定路径的图纸

                using (var flocker = new DwgLocker(dwgfilepath))
                {
                    Database db = DwgHelper.GetDatabase(dwgfilepath, out isNew, true);

                    using (var trans = new DwgTransaction(db, flocker))
                    {
                        try
                        {
                            // 添加对象到指定图纸中
                            DwgHelper.AppendEntities(db, trans, entities);
                        }
                        finally
                        {
                            // The commit sits in finally, so entities appended before a failure
                            // are still committed before the exception leaves.
                            trans.Commit();
                        }
                    }

                    // 保存
                    if (autoSave)
                    {
                        // Saves with SaveAs's default version setting. Without autoSave, the
                        // changes remain only in the database.
                        DwgHelper.SaveAs(db, dwgfilepath);
                    }

                    if (isNew && db != null)
                    {
                        db.Dispose();
                    }
                }
            }
        }

        #endregion

        #region 获得对象

        /// <summary>
        /// Builds an ObjectId straight from a raw pointer value. This is only meaningful for a
        /// value that the overload below produced in the same AutoCAD session.
        /// </summary>
        public static ObjectId GetObjectId(long id)
        {
            ObjectId objid = adsk.DatabaseServices.ObjectId.Null;
            objid = new adsk.DatabaseServices.ObjectId(new IntPtr(id));
            return objid;
        }

        public static long GetObjectId(ObjectId objid)
        {
            // OldId is the in-memory id value, so the number does not survive closing the drawing
            // or restarting AutoCAD.
            return objid.OldId;
        }

        #endregion

        #region 判断MText是否包含文本

        /// <summary>
        /// 获得Mtext的文本内容
        /// </summary>
        public static string GetMTextText(MText mtxt)
        {
            string text = null;

            // MText.Text returns the text with its formatting codes removed, unlike Contents,
            // which GetDWGAllText cleans by hand.
            text = mtxt.Text;

            return text;

        }

        #endregion
        /// <summary>
        /// 判断字符串是否包含多余两次的折弯连接号（-→-→）
        /// </summary>
        /// <param name="mtextStr"></param>
        /// <returns></returns>
        public static bool CheckIsWrapMoreThanTwice(string mtextStr)
        {
            // Counts matches by searching again in the text that follows each match, so
            // occurrences never overlap. It stops as soon as a third is found. "1-→2-→3" has two
            // and gives false; "1-→2-→3-→4" gives true. Null or empty text gives false.
            if (string.IsNullOrEmpty(mtextStr)) return false;

            string val = "-→";

            int count = 0;

            while (true)
            {
                int index = mtextStr.IndexOf(val);

                if (index > -1)
                {
                    count += 1;
                    if (count > 2) return true;

                    // Cutting just past the match makes the next IndexOf find the following
                    // occurrence.
                    mtextStr = mtextStr.Substring(index + val.Length);
                }
                else
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断比对图块不能分解
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static bool CanExplode(Entity entity)
        {
            // Compares the runtime class name of the managed wrapper with the listed names,
            // ignoring case, so "TABLE" matches the Table class. Any listed name, or an entity
            // that ECheckPoint.CheckIsECheckEntity accepts, returns false. Every other entity
            // returns true.
            var type = entity.GetType();
            if (type.Name.Equals("TABLE", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (type.Name.Equals("ACMECOEPPEENTITYSIMPLEDIMENSION", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (type.Name.Equals("ACMECOHEALTHGRAPHQUERYBLOCK", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (type.Name.Equals("ACMECOGSCOPYENTBLOCK", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (type.Name.Equals("ACMECOEPPEENTITYBASECOLUMN", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (ECheckPoint.CheckIsECheckEntity(entity))
            {
                return false;
            }


            return true;
        }

    }
}
