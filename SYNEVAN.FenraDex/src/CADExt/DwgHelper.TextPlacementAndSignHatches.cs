/*
 * Helpers for an AutoCAD drawing tool, split across several uses. One group recursively explodes
 * entities to collect their text pieces. Another lists the open drawing paths and sorts them by
 * changed state. Layer locks are read and set either through COM AcadDocument objects or through a
 * DwgTransaction on a Database. Text inside a block-defined box is shrunk until it fits, and
 * paired MText is repositioned while overlapping MText is queued for deletion. Hatches found
 * inside block definitions are collected into a DataTable. Many of the public methods first lock
 * on an object from DwgLocker.GetGlobalLocker, keyed by database, path or entity, so calls on the
 * same key run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SYNEVAN.FenraDex.CADExt;
using Autodesk.AutoCAD.Interop;
using System.Data;
using Autodesk.AutoCAD.Interop.Common;
using System.Linq.Expressions;
using DataTable = System.Data.DataTable;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        /// <summary>
        /// Walks an entity tree depth first. Each explodable entity that passes the layer gate is
        /// exploded, and every resulting Entity is appended to allEntities. MText and DBText pieces
        /// also go to textEntities, and every other piece is exploded again by recursion. Null
        /// inputs and EZPoint block references return with both lists unchanged. Entities that
        /// CanExplode rejects add nothing, including the top-level entity itself.
        /// </summary>
        public static void ExplodeAndGetAllTextEntity(DwgTransaction trans, DBObject dbObj, 
            List<Entity> textEntities, List<Entity> allEntities, string currECheckLayer)
        {
            object lockObj = DwgLocker.GetGlobalLocker(trans.Database);
            // C# lock is re-entrant on the same thread, so the recursive calls below can take this
            // lock again while the outer call still holds it.
            lock (lockObj)
            {
                Entity ent = dbObj as Entity;
                if (ent == null || textEntities == null || allEntities == null) return;
                if (CadUtility.CheckIsEZPointBlockReference(ent)) return;

                if (CanExplode(ent))
                {
                    // The gate refuses only one case: a check layer is given, nothing has been
                    // collected yet, and the layer is none of NF, CT, 标注, TZ, the ECheckPoint
                    // current check layer or currECheckLayer. Example: currECheckLayer "A", empty
                    // allEntities, entity on layer "B" is skipped, while the same entity on "NF"
                    // or "A" is exploded. Nested calls always pass, because pieces are added to
                    // allEntities before recursing.
                    if ((!(!string.IsNullOrEmpty(currECheckLayer) && allEntities.Count <= 0 && !CheckIsNFLayer(ent.Layer) && !CheckIsTZLayer(ent.Layer)))
                        ||
                        (!string.IsNullOrEmpty(currECheckLayer) && string.Equals(ent.Layer, currECheckLayer, StringComparison.OrdinalIgnoreCase)))
                    {
                        //允许炸开，一次过闸
                        try
                        {
                            DBObjectCollection objSet = new DBObjectCollection();
                            // A database entity is reopened for write through the transaction,
                            // because Explode on an object opened only for read fails. Exploded
                            // pieces are not in the database and are used as they are.
                            Entity explode_ent = dbObj.ObjectId.IsNull ? ent : (Entity)trans.GetObject(dbObj.ObjectId, OpenMode.ForWrite, false);
                            if (explode_ent == null)
                            {
                                return;
                            }
                            // Explode fills objSet with new in-memory pieces and leaves the source
                            // entity itself in place.
                            explode_ent.Explode(objSet);
                            foreach (DBObject newObj in objSet)
                            {
                                if (newObj is Entity)
                                {
                                    Entity newEnt = newObj as Entity;
                                    // Adding the piece before recursing keeps allEntities
                                    // non-empty, which opens the layer gate for everything beneath
                                    // it.
                                    allEntities.Add(newEnt);

                                    if (newObj is MText || newObj is DBText)
                                    {
                                        textEntities.Add(newEnt);
                                    }
                                    else
                                    {
                                        // Non-text pieces such as nested block references are
                                        // passed back in with the same lists, so text at any depth
                                        // ends up in textEntities.
                                        ExplodeAndGetAllTextEntity(trans, newObj, textEntities, allEntities, currECheckLayer);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An eWasOpenForRead failure is treated as an entity that cannot be
                            // modified and is dropped silently. Any other exception is logged.
                            // Either way, pieces collected before the failure stay in the lists.
                            if (string.Equals(ex.Message, "eWasOpenForRead", StringComparison.OrdinalIgnoreCase))
                            {
                                //"当前实体不能修改",忽略
                                return;
                            }
                            Log.Write(ex);
                        }
                    }
                }
            }
        }

        public static bool CheckIsTZLayer(string layer)
        {
            // Matches "TZ" case-insensitively, and also whatever layer ECheckPoint currently
            // reports as the check layer, so the answer can change between calls.
            string currECheckLayer = ECheckPoint.GetCurrentCheckLayer();
            return "TZ".Equals(layer, StringComparison.OrdinalIgnoreCase) || string.Equals(layer, currECheckLayer, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CheckIsNFLayer(string layer)
        {
            // Case-insensitive membership test against a fixed set of three layer names.
            return "NF".Equals(layer, StringComparison.OrdinalIgnoreCase)
                ||
                "CT".Equals(layer, StringComparison.OrdinalIgnoreCase)
                ||
                "标注".Equals(layer, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Returns FullName for every document in the COM Documents collection, in collection
        /// order. Documents with an empty FullName are skipped. Any exception ends the scan
        /// silently and returns the paths gathered so far, possibly none.
        /// </summary>
        public static List<string> GetCurrentDwgFiles()
        {
            object lockObj = DwgLocker.GetGlobalLocker();
            lock (lockObj)
            {
                List<string> dwg_files = new List<string>();
                try
                {
                    foreach (AcadDocument doc in CadApp.s_CadApp.Documents)
                    {
                        if (string.IsNullOrEmpty(doc.FullName))
                        {
                            continue;
                        }
                        dwg_files.Add(doc.FullName);
                    }
                }
                catch
                { 
                }
                return dwg_files;
            }
        }

        /// <summary>
        /// Keeps the open drawing paths for which CheckIsChanged is true, in the order
        /// GetCurrentDwgFiles returns them. Each call enumerates the open documents afresh.
        /// </summary>
        public static List<string> GetChangedDwgFiles()
        {
            List<string> result = new List<string>();

            List<string> dwg_files = GetCurrentDwgFiles();
            foreach (string dwg_file in dwg_files)
            {
                if (CheckIsChanged(dwg_file))
                {
                    result.Add(dwg_file);
                }
            }

            return result; 
        }

        /// <summary>
        /// Complement of GetChangedDwgFiles over the same freshly enumerated list, so between the
        /// two calls every open path lands in exactly one result unless a drawing's state changes
        /// in between.
        /// </summary>
        public static List<string> GetUnChangedDwgFiles()
        {
            List<string> result = new List<string>();

            List<string> dwg_files = GetCurrentDwgFiles();
            foreach (string dwg_file in dwg_files)
            {
                if (!CheckIsChanged(dwg_file))
                {
                    result.Add(dwg_file);
                }
            }

            return result;
        }

        
        /// <summary>
        /// COM variant: returns the names of locked layers as stored in the drawing, without case
        /// folding. An empty path, a document that cannot be found, or an exception yields an empty
        /// or partial list, and exceptions are logged.
        /// </summary>
        public static List<string> GetLockedLayers(string dwgFilePath)
        {
            object lockObj = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (lockObj)
            {
                List<string> result = new List<string>();
                try
                {
                    if (string.IsNullOrEmpty(dwgFilePath))
                    {
                        return result;
                    }
                    AcadDocument doc = GetAcadDocument(dwgFilePath);
                    if (doc == null)
                    {
                        return result;
                    }
                    foreach (AcadLayer layer in doc.Layers)
                    {
                        if (layer.Lock)
                        {
                            result.Add(layer.Name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Sets the Lock flag on each named layer of the drawing at dwgFilePath. Requested names
        /// are upper-cased and compared with upper-cased layer names, so the match ignores case.
        /// Null or empty lists and null names are ignored. Layers already in the requested state
        /// are left untouched.
        /// </summary>
        public static void SetLayersLocked(string dwgFilePath, List<string> layers, bool locked)
        {
            object lockObj = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (lockObj)
            {
                try
                {
                    if (layers == null)
                    {
                        return;
                    }
                    if (layers.Count == 0)
                    {
                        return;
                    }
                    List<string> newLayers = new List<string>();
                    foreach (string layer in layers)
                    {
                        if (layer == null)
                        {
                            continue;
                        }
                        // Example: ["dim", null, "TZ"] becomes ["DIM", "TZ"].
                        newLayers.Add(layer.ToUpper());
                    }

                    AcadDocument doc = GetAcadDocument(dwgFilePath);
                    Document arxDoc = GetArxDocument(dwgFilePath);
                    if (doc == null)
                    {
                        return;
                    }

                    // The layer writes run inside a DwgLocker scope built from the ARX Document of
                    // the same file, and that scope is disposed after the loop.
                    using (DwgLocker locker = new DwgLocker(arxDoc))
                    {
                        foreach (AcadLayer layer in doc.Layers)
                        {
                            try
                            {
                                // Each layer is tried on its own, so one failing layer is logged
                                // and the rest are still processed.
                                if (layer != null && newLayers.Contains(layer.Name.ToUpper()) && layer.Lock != locked)
                                {
                                    layer.Lock = locked;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
        }

        /// <summary>
        /// Transaction variant: opens the layer table and each record for read through trans and
        /// returns locked layer names upper-cased. An exception is logged and the names gathered so
        /// far are returned.
        /// </summary>
        public static List<string> GetLockedLayers(Database db, DwgTransaction trans)
        {
            object lockObj = DwgLocker.GetGlobalLocker(db);
            lock (lockObj)
            {
                List<string> result = new List<string>();
                try
                {
                    LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                    foreach (ObjectId layer in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(layer, OpenMode.ForRead);
                        if (ltr.IsLocked)
                        {
                            result.Add(ltr.Name.ToUpper());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Unlike the other overloads this one takes no global lock, so the caller is expected to
        /// hold it. For each requested name it scans the whole layer table and opens every record
        /// for write until it finds a case-insensitive match whose state differs. It then flips
        /// that record and moves to the next name. A name that is already in the wanted state is
        /// scanned to the end without change. A null list or any open failure aborts the remaining
        /// names and is logged.
        /// </summary>
        public static void SetLayersLocked(Database db, DwgTransaction trans, List<string> layers, bool locked)
        {
                try
                {
                    LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                    foreach (string layerName in layers)
                    {
                        foreach (ObjectId layer in lt)
                        {
                            if (layer.IsNull)
                            {
                                continue;
                            }
                            LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(layer, OpenMode.ForWrite, false);
                            if (ltr != null
                                && string.Equals(ltr.Name, layerName, StringComparison.OrdinalIgnoreCase)
                                && ltr.IsLocked != locked)
                            {
                                // Because the match ignores case, the upper-cased names returned
                                // by the transaction overload of GetLockedLayers can be fed back
                                // here to restore locks.
                                ltr.IsLocked = locked;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
        }
        /// <summary>
        /// Measures text length along its reading direction from geometric extents: the X span
        /// normally, or the Y span when Rotation matches GetRotatePI(90) or GetRotatePI(270). Both
        /// sides are formatted to two decimals, so tiny floating differences still compare equal.
        /// </summary>
        private static double GetDBTextWidth(DBText text)
        {
            Extents3d extents = GetExtents3d(text);
            double width = Math.Abs(extents.MaxPoint.X - extents.MinPoint.X);
            if ((text.Rotation.ToString("0.00") == GetRotatePI(90).ToString("0.00")) | (text.Rotation.ToString("0.00") == GetRotatePI(270).ToString("0.00")))
            {
                width = Math.Abs(extents.MaxPoint.Y - extents.MinPoint.Y);
            }
            return width;
        }
        /// <summary>
        /// Reads the MText's rendered size and swaps the two values when the definition row's
        /// rotation is 90 or 270, giving size in the text's own reading frame rather than the
        /// drawing axes.
        /// </summary>
        public static void GetMTextActualSize(MText mText, DataRow defRow, ref double actualHeight, ref double actualWidth)
        {
            int defRotate = GetRotateDefValue(defRow);
            actualHeight = mText.ActualHeight;
            actualWidth = mText.ActualWidth;
            if (defRotate == 90 || defRotate == 270)
            {
                double t = actualWidth;
                actualWidth = actualHeight;
                actualHeight = t;
            }
        }

        /// <summary>
        /// Shrinks a DBText or MText until it fits the box that defRow defines for pointField,
        /// mapped into block coordinates. It only acts when isAutoSize converts to 1. For a
        /// pointField other than POINT_FLAG, a missing column or empty value skips resizing before
        /// the conversion is attempted.
        /// </summary>
        public static void SetTextEntityAutoSize(Database db, BlockReference blockRefObj, Entity textEntity, DataRow defRow, string pointField, bool isBlockProperty = false)
        {
                object lockObj = DwgLocker.GetGlobalLocker(db);
                lock (lockObj)
                {
                    bool isPointFlagNull = pointField.Equals(ECheckPoint.POINT_FLAG, StringComparison.OrdinalIgnoreCase);
                    if (!(!isPointFlagNull && (!defRow.Table.Columns.Contains("isAutoSize") || defRow["isAutoSize"].ToString() == string.Empty)) && Convert.ToInt32(defRow["isAutoSize"]) == 1)
                    {
                        if (textEntity != null)
                        {
                            //计算文字样式
                            double[] pts1 = new double[3];
                            double[] pts2 = new double[3];
                            // Block X scale applies to both the start height and the shrink step,
                            // so the fit is computed in the block's drawn size. Block properties
                            // use scale 1.
                            double scale = isBlockProperty ? 1 : blockRefObj.ScaleFactors.X;
                            bool ret = GetPointFromDefine(defRow, pointField, ref pts1, ref pts2);
                            double[] firstPoint = LocatePoint(blockRefObj, pts1);
                            double[] secondPoint = LocatePoint(blockRefObj, pts2);
                            // Example: a definition font size of 3.5 with block scale 2 starts the
                            // text at height 7.
                            double height = GetFontSize(defRow) * scale;

                            //记录一下初始的文字大小，避免死循环出不来
                            if (textEntity is DBText)
                            {
                                int loopIndex = 0;
                                //缩小文字
                                DBText tmpText = textEntity as DBText;
                                // Resetting to the defined height first means repeated calls start
                                // from the same size instead of shrinking an already shrunk text
                                // further.
                                tmpText.Height = height;
                                double oldHeight = tmpText.Height;
                                //减1是因为文字的边界与数据库设计的边界有偏差，会导致文字无法撑满设置的宽
                                double width = Math.Abs(secondPoint[0] - firstPoint[0]) - 1 * scale;
                                // Each pass lowers the height by 0.1 times scale. The loop stops
                                // when the text fits, when the next height would not be positive,
                                // or via the 50-step guard below.
                                while (tmpText.Height > 0 && GetDBTextWidth(tmpText) > width)
                                {
                                    loopIndex++;
                                    //当设置字体太小的时候，AutoCAD的最小值不一定是0.1，但是不设置到0.1
                                    double heightTmp = tmpText.Height - 0.1 * scale;
                                    if (heightTmp > 0)
                                    {
                                        tmpText.Height = heightTmp;
                                    }
                                    else
                                    { 
                                    //小于0的时候，不再缩小
                                        break;
                                    }
                                    //如果连续50次更改的字体小于0.1，也返回，避免死循环找不到字体
                                    if (loopIndex > 50 && Convert.ToInt32(oldHeight) == Convert.ToInt32(tmpText.Height))
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (textEntity is MText)
                            { 
                                int loopIndex = 0;
                                //缩小文字
                                MText tmpMText = textEntity as MText;
                                tmpMText.TextHeight = height;
                                double oldHeight = tmpMText.TextHeight;
                                //减1是因为文字的边界与数据库设计的边界有偏差，会导致文字无法撑满设置的宽
                                double widthHeight = Math.Abs(secondPoint[1] - firstPoint[1]) - 1 * scale;
                                double widthWidth = Math.Abs(secondPoint[0] - firstPoint[0]) - 1 * scale;
                                double actualHeight = 0;
                                double actualWidth = 0;
                                // Arguments are passed in swapped order: the local actualWidth
                                // receives the reading-frame height and is tested against the
                                // vertical span, while actualHeight receives the width and is
                                // tested against the horizontal span.
                                GetMTextActualSize(tmpMText, defRow, ref actualWidth, ref actualHeight);
                                // MText keeps shrinking while it overflows in either direction.
                                // Its size is re-read after every change, using the same step,
                                // floor and 50-step guard as the DBText branch.
                                while (((tmpMText.TextHeight > 0 && actualWidth > widthHeight)
                                    || (actualHeight > 0 && actualHeight > widthWidth)))
                                {
                                    loopIndex++;
                                    //当设置字体太小的时候，AutoCAD的最小值不一定是0.1，但是不设置到0.1
                                    double heightTmp = tmpMText.TextHeight - 0.1 * scale;
                                    if (heightTmp > 0)
                                    {
                                        tmpMText.TextHeight = heightTmp;
                                        GetMTextActualSize(tmpMText, defRow, ref actualWidth, ref actualHeight);
                                    }
                                    else
                                    {
                                        //小于0的时候，不再缩小
                                        break;
                                    }

                                    //如果连续50次更改的字体小于0.1，也返回，避免死循环找不到字体
                                    if (loopIndex > 50 && Convert.ToInt32(oldHeight) == Convert.ToInt32(tmpMText.TextHeight))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// 获取这个实体所附带的另一个文字实体
        /// </summary>
        /// <param name="textEntity"></param>
        /// <param name="entity_group_all"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static Entity GetBrotherTextEntity(Entity textEntity, List<Entity> entity_group_all, double scale)
        {
            // Returns the last entity in the list that is not the same reference as textEntity, or
            // null when there is none. Example: [a, t, b] with t given yields b, while [t] yields
            // null.
            Entity result = null;

            foreach (Entity ent in entity_group_all)
            {
                if (textEntity == ent)
                {
                    continue;
                }
                result = ent;
            }
            return result;
        }

        /// <summary>
        /// Acts only on an MText that has an MText partner in its group. The two texts' extents set
        /// a merged anchor point and width. Every MText in sset_all on an allowed layer whose
        /// extents contain that point is added to delete_list. When the first text has contents and
        /// the partner is empty, the first text is moved to the anchor and widened to span both.
        /// </summary>
        public static void SetTextEntityLocation(Entity currEntity, 
            List<Entity> entity_group_all, double scale, List<Entity> sset_all,
            List<long> delete_list,
            List<string> textLayers)
        {
                object lockObj = DwgLocker.GetGlobalLocker(currEntity);
                lock (lockObj)
                {
                    if (!(currEntity is MText))
                    {
                        return;
                    }
                    if (entity_group_all.Count < 2)
                    {
                        return;
                    }
                    try
                    {
                        MText money = currEntity as MText;
                        MText moneySmall = GetBrotherTextEntity(currEntity, entity_group_all, scale) as MText;
                        if (moneySmall == null)
                        {
                            return;
                        }
                        double width = 0;
                        double[] clearRange = null;

                        Extents3d moneyExtents = GetExtents3d(currEntity);
                        Extents3d moneySmallExtents = GetExtents3d(moneySmall);

                        // The larger of the vertical and horizontal gaps between the two minimum
                        // corners decides whether the pair is treated as stacked or side by side.
                        double heightComp = Math.Abs(moneyExtents.MinPoint.Y - moneySmallExtents.MinPoint.Y);
                        double widthComp = Math.Abs(moneyExtents.MinPoint.X - moneySmallExtents.MinPoint.X);
                        //排除90度和270度
                        bool notLocateRotate90 = money.Rotation.ToString("0.00") == GetRotatePI(90).ToString("0.00");
                        bool notLocateRotate270 = money.Rotation.ToString("0.00") == GetRotatePI(270).ToString("0.00");
                        if (heightComp > widthComp)
                        {
                            // The anchor comes from GetCenterPoint of the lower or left text's
                            // minimum corner and the other text's maximum corner. Example: money
                            // min (0,0), partner min (0,8) and max (10,12): the vertical gap 8
                            // beats the horizontal gap 0, so the anchor uses (0,0) and (10,12),
                            // and the width is 10. Equal minimum coordinates leave clearRange null
                            // and width 0.
                            if (moneyExtents.MinPoint.Y < moneySmallExtents.MinPoint.Y)
                            {
                                //获取坐标
                                clearRange = GetCenterPoint(moneyExtents.MinPoint.ToArray(), moneySmallExtents.MaxPoint.ToArray());
                                width = Math.Abs(moneySmallExtents.MaxPoint.X - moneyExtents.MinPoint.X);
                                //竖向文字
                                if (notLocateRotate90 | notLocateRotate270)
                                {
                                    width = Math.Abs(moneySmallExtents.MaxPoint.Y - moneyExtents.MinPoint.Y);
                                }
                            }
                            else if (moneyExtents.MinPoint.Y > moneySmallExtents.MinPoint.Y)
                            {
                                //获取坐标
                                clearRange = GetCenterPoint(moneySmallExtents.MinPoint.ToArray(), moneyExtents.MaxPoint.ToArray());
                                width = Math.Abs(moneyExtents.MaxPoint.X - moneySmallExtents.MinPoint.X);
                                //竖向文字
                                if (notLocateRotate90 | notLocateRotate270)
                                {
                                    width = Math.Abs(moneyExtents.MaxPoint.Y - moneySmallExtents.MinPoint.Y);
                                }
                            }
                        }
                        else
                        {
                            if (moneyExtents.MinPoint.X < moneySmallExtents.MinPoint.X)
                            {
                                //获取坐标
                                clearRange = GetCenterPoint(moneyExtents.MinPoint.ToArray(), moneySmallExtents.MaxPoint.ToArray());
                                width = Math.Abs(moneySmallExtents.MaxPoint.X - moneyExtents.MinPoint.X);
                                //竖向文字
                                if (notLocateRotate90 | notLocateRotate270)
                                {
                                    width = Math.Abs(moneySmallExtents.MaxPoint.Y - moneyExtents.MinPoint.Y);
                                }
                            }
                            else if (moneyExtents.MinPoint.X > moneySmallExtents.MinPoint.X)
                            {
                                //获取坐标
                                clearRange = GetCenterPoint(moneySmallExtents.MinPoint.ToArray(), moneyExtents.MaxPoint.ToArray());
                                width = Math.Abs(moneyExtents.MaxPoint.X - moneySmallExtents.MinPoint.X);
                                //竖向文字
                                if (notLocateRotate90 | notLocateRotate270)
                                {
                                    width = Math.Abs(moneyExtents.MaxPoint.Y - moneySmallExtents.MinPoint.Y);
                                }
                            }
                        }
                        foreach (Entity textEntity in sset_all)
                        {
                            //不是指定图层，跳过
                            try
                            {
                                // Layer names are upper-cased before lookup, so textLayers must
                                // hold upper-case names. An empty textLayers list allows every
                                // layer. Any exception for one entity just skips that entity.
                                if (textLayers.Count > 0 && !textLayers.Contains(textEntity.Layer.ToUpper()))
                                {
                                    continue;
                                }
                                long textEntityId = GetObjectId(textEntity);
                                //已经被删过了，跳过
                                if (delete_list.Contains(textEntityId))
                                {
                                    continue;
                                }
                                //按文字所在的位置为准，如果在这个点的范围内，就删掉
                                MText mText = textEntity as MText;
                                if (mText != null && ContainTheLocation(mText.GeometricExtents.MinPoint.ToArray(),
                                    mText.GeometricExtents.MaxPoint.ToArray(), clearRange))
                                {
                                    // Entities are only queued in delete_list here, and the caller
                                    // does the removal. The list is shared across calls, so an id
                                    // queued once is skipped afterwards.
                                    delete_list.Add(textEntityId);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The move happens only when an anchor was found and the content sits
                        // entirely in the first text, so the merged text is centred across the
                        // space both used.
                        if (clearRange != null && !string.IsNullOrEmpty(money.Contents) && string.IsNullOrEmpty(moneySmall.Contents))
                        {
                            money.Location = new Point3d(clearRange);
                            money.Width = width;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
        }

        /// <summary>
        /// Builds a table with one row per Hatch found directly inside the block definition of each
        /// block reference that GetEntityRecords visits. A reference to a dynamic block with
        /// anonymous variants reads its anonymous definition, so the hatches of that particular
        /// variant are listed. Hatches inside nested block references are not reached. A definition
        /// shared by several references yields one set of rows per reference.
        /// </summary>
        public static DataTable GetSignHatchs(string dwgFilePath)
        {
            object lockObj = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (lockObj)
            {
                DataTable dtHatchs = new DataTable();
                dtHatchs.Columns.Add("ObjectId", typeof(string));
                dtHatchs.Columns.Add("PointFlag", typeof(string));
                dtHatchs.Columns.Add("Layer", typeof(string));
                dtHatchs.Columns.Add("X", typeof(string));
                dtHatchs.Columns.Add("Y", typeof(string));
                dtHatchs.Columns.Add("Z", typeof(string));
                dtHatchs.Columns.Add("CenterX", typeof(string));

                bool isOpenedDwgFile = false;
                // isOpenedDwgFile reports whether GetDatabase opened the file itself. Only then is
                // the database disposed in the finally block, so a database that was already in
                // use stays open.
                Database localDb = GetDatabase(dwgFilePath, out isOpenedDwgFile, false);
                try
                {
                    GetEntityRecords(dwgFilePath, localDb, null, OpenMode.ForRead, true, delegate(DBObject dbObj, Entity ent, DataTable dt, string currLayer) 
                    {
                        if (dbObj is BlockReference)
                        {
                            BlockReference blockRefObj = dbObj as BlockReference;
                            #region 读取横向锁定块
                            ObjectId btr = blockRefObj.DynamicBlockTableRecord.GetObject(OpenMode.ForRead, false) is BlockTableRecord dynBtr && dynBtr.GetAnonymousBlockIds().Count > 0 && !blockRefObj.AnonymousBlockTableRecord.IsNull ?
                                    blockRefObj.AnonymousBlockTableRecord : blockRefObj.BlockTableRecord;
                            BlockTableRecord _btr = (BlockTableRecord)btr.GetObject(OpenMode.ForRead, false);
                            foreach (ObjectId id in _btr)
                            {
                                DBObject anonyObject = (DBObject)id.GetObject(OpenMode.ForRead);
                                //containmentbox
                                if (anonyObject is Hatch)
                                {
                                    Hatch hatch = anonyObject as Hatch;
                                    DataRow row = dtHatchs.NewRow();
                                    // The id is stored as the OldIdPtr text when that pointer is
                                    // non-zero, otherwise as ObjectId.ToString().
                                    row["ObjectId"] = anonyObject.ObjectId.OldIdPtr == IntPtr.Zero ? 
                                        anonyObject.ObjectId.ToString() :
                                        anonyObject.ObjectId.OldIdPtr.ToString();
                                    row["PointFlag"] = "";
                                    // Layer is the currLayer value that GetEntityRecords passes to
                                    // the callback, not the hatch's own layer. PointFlag and the
                                    // coordinate columns are stored as empty strings.
                                    row["Layer"] = currLayer;
                                    row["X"] = "";
                                    row["Y"] = "";
                                    row["Z"] = "";
                                    dtHatchs.Rows.Add(row);
                                }
                            }
                            #endregion
                        }
                    });
                }
                finally
                { 
                    if(isOpenedDwgFile)
                    {
                        localDb.Dispose();
                    }
                }
                return dtHatchs;
            }
        }

        /// <summary>
        /// Holds both the global lock and a DwgLocker for the file, opens its database through
        /// GetDatabase and runs GetEntityRecords for write inside one DwgTransaction with the given
        /// callback. The return value is hasUpdate.
        /// </summary>
        public static bool UpdateSignHatch(string dwgFilePath, 
            bool autoSave)
        {
            object lockObj = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (lockObj)
            {
                bool hasUpdate = false;
                bool isOpenedDwgFile = false;
                bool hasChanged = false; 
                using (DwgLocker locker = new DwgLocker(dwgFilePath))
                {
                    Database localDb = GetDatabase(dwgFilePath, out isOpenedDwgFile, true);
                    using (DwgTransaction trans = new DwgTransaction(localDb, locker))
                    {
                        try
                        {
                            GetEntityRecords(dwgFilePath, localDb, trans, OpenMode.ForWrite, true, delegate(DBObject dbObj, Entity ent, DataTable dt, string currLayer)
                            {
                            });
                        }
                        finally
                        {
                            // Commit runs in finally, so the transaction is committed even when
                            // the record walk throws. It comes before SaveAs so a save writes
                            // committed state, and disposal of a self-opened database comes last
                            // because both earlier steps use it.
                            trans.Commit();
                            if (hasChanged && autoSave)
                            {
                                DwgHelper.SaveAs(localDb, dwgFilePath, true);
                            }
                            if (isOpenedDwgFile)
                            {
                                localDb.Dispose();
                            }
                        }
                    }
                }
                return hasUpdate;
            }
        }
    }
}
