/*
 * Provides CadUtility operations that edit external references (xrefs) and drawing content in DWG
 * files: detaching or replacing an xref, repointing xref and raster-image paths into a project
 * folder, merging several drawings into one, stretching a named block's frame to the left, and
 * measuring how deeply xrefs nest. Most methods follow the same pattern. They get the document or
 * database through DwgHelper and lock it with DwgLocker, some also holding a per-file global lock.
 * They do the work inside a DwgTransaction that is committed in a finally block, optionally save
 * with DwgHelper.SaveAs, and log exceptions through Log.Write. Methods taking a project directory
 * first normalise it with BIMHelper.CheckPrjNameDirectory.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using acad = Autodesk.AutoCAD.ApplicationServices.Application;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace  SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// CAD相关操作辅助类
    /// </summary>
    public static partial class CadUtility
    {

        /// <summary>
        /// Detaches the xref whose block table record has the given handle. Returns true only when
        /// DetachXref completes; a missing document or any exception (logged) gives false.
        /// </summary>
        public static bool DetachXrefFile(string dwgFilePath, long xrefHandle)
        {
            bool isSucc = false;
            // The drawing is opened in the editor first so that GetArxDocument can find it as a
            // Document; if it still cannot be found, nothing is changed.
            OpenDocument(dwgFilePath);
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc == null)
            {
                return false;
            }
            try
            {
                Database db = arxDoc.Database;
                // The global locker is per file path and serialises threads working on the same
                // drawing, while DwgLocker holds the document lock that database edits need.
                object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
                lock (locker)
                {
                    using (DwgLocker dwgLocker = new DwgLocker(arxDoc))
                    {
                        // The stored handle is turned back into an ObjectId; that id must refer to
                        // an xref block table record for DetachXref to succeed.
                        ObjectId xrefBtrId = DwgHelper.GetObjectId(db, xrefHandle, true);
                        //分离柱平面图
                        db.DetachXref(xrefBtrId);
                        isSucc = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return isSucc;
        }

        /// <summary>
        /// Swaps one xref for another file. A new xref is inserted at every reference of the old
        /// one, and the old definition is detached afterwards. Returns true only if the whole
        /// transaction block finishes without an exception.
        /// </summary>
        public static bool ReplaceXrefFile(string prjNameDirectory, string dwgFilePath, long xrefHandle, string xrefFilePath,bool overlay)
        {
            bool isSucc = false;
            OpenDocument(dwgFilePath);
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc == null)
            {
                return false;
            }
            try
            {
                // The project directory is normalised before use because InsertXrefReference
                // resolves the new xref path against it.
                prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);

                Database db = arxDoc.Database;
                object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
                lock (locker)
                {
                    using (DwgLocker dwgLocker = new DwgLocker(arxDoc))
                    {
                        ObjectId xrefBtrId = DwgHelper.GetObjectId(db, xrefHandle, true);
                        using (DwgTransaction dbTrans = new DwgTransaction(db, dwgLocker))
                        {
                            try
                            {
                                // If the handle does not resolve to a BlockTableRecord, this cast
                                // yields null and the handle comparison below throws; the outer
                                // catch then logs the error and returns false.
                                BlockTableRecord xrefBtr = dbTrans.GetObject(xrefBtrId, OpenMode.ForRead) as BlockTableRecord;

                                List<BlockReference> blockRefs = BlockHelper.GetBlockReferences(dwgFilePath, db, dbTrans, OpenMode.ForRead);
                                foreach (BlockReference blockRef in blockRefs)
                                {
                                    // References are matched by comparing handle values, so only
                                    // inserts of this exact xref definition are replaced.
                                    if (blockRef.BlockTableRecord.Handle.Value == xrefBtr.Handle.Value)
                                    {
                                        // Each replacement keeps the old reference's position and
                                        // rotation, but only the X scale factor is carried over.
                                        // The overlay flag chooses how the new xref is attached.
                                        InsertXrefReference(dwgFilePath, xrefFilePath, prjNameDirectory, blockRef.Position.ToArray(), blockRef.ScaleFactors.X, blockRef.Rotation, overlay, null);
                                    }
                                }
                                // Detaching comes after all replacements have been inserted,
                                // because detaching removes the old definition together with its
                                // references, and their positions would no longer be available.
                                db.DetachXref(xrefBtr.Id);
                            }
                            finally
                            {
                                // The commit sits in finally, so partial work such as already
                                // inserted replacements is kept even when a later step throws.
                                dbTrans.Commit();
                            }
                        }
                        isSucc = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return isSucc;
        }

        /// <summary>
        /// Zooms to the drawing extents and returns the current view's centre as a coordinate
        /// array. Unlike its neighbours it does not call OpenDocument, so when GetArxDocument
        /// yields null it returns null.
        /// </summary>
        public static double[] GetZoomCenterPoint(string dwgFilePath)
        {
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc == null)
            {
                return null;
            }
            ZoomExtents();
            ViewTableRecord view = GetCurrentView(arxDoc);
            return view.CenterPoint.ToArray();
        }

        /// <summary>
        /// 更新DWG内部参照，光栅图像定义的修改前地址
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="prjNameDirectory"></param>
        /// <param name="xrefPaths"></param>
        /// <param name="autoSave"></param>
        /// <returns></returns>
        public static bool UpdatePlotFileXrefPath(string dwgFilePath, string prjNameDirectory, List<string> xrefPaths, bool autoSave)
        {
            // With no candidate paths there is nothing to match, so the method returns false
            // without opening the drawing.
            if (xrefPaths == null || xrefPaths.Count == 0)
            {
                return false;
            }
            bool dbShouldDispose = false;
            bool isSucc = false;
            Database db = null;
            try
            {
                prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);

                using (DwgLocker locker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out dbShouldDispose, true);
                    using (DwgTransaction dbTrans = new DwgTransaction(db, locker))
                    {
                        try
                        {
                            //处理块参照子文件
                            XrefGraph xrefGraph = DwgHelper.GetHostDwgXrefGraph(db);
                            if (xrefGraph != null)
                            {
                                // The loop starts at 1 because node 0 of an XrefGraph is the host
                                // drawing itself, not an xref.
                                for (int i = 1; i < xrefGraph.NumNodes; i++)
                                {
                                    XrefGraphNode xrefNode = xrefGraph.GetXrefNode(i);
                                    // Nodes are opened for write because PathName may be
                                    // reassigned below.
                                    BlockTableRecord btr = (BlockTableRecord)dbTrans.GetObject(xrefNode.BlockTableRecordId, OpenMode.ForWrite);
                                    if (DwgHelper.IsXrefBlockTableRecord(btr))
                                    {
                                        // Only xrefs whose stored path contains a \图纸文件\ folder
                                        // segment are candidates; every other xref is left as it
                                        // is.
                                        if (btr.PathName.Contains(@"\图纸文件\"))
                                        {
                                            string fileName = Path.GetFileName(btr.PathName);
                                            foreach (string xrefPath in xrefPaths)
                                            {                        
                                                // A candidate matches by file name,
                                                // case-insensitively. If several list entries end
                                                // with the same name, each match rewrites the path
                                                // in turn and the last one wins.
                                                if (xrefPath.EndsWith(@"\图纸文件\" + fileName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    string fullPath = xrefPath;
                                                    // Paths without 专业图模型 are treated as
                                                    // project-relative: the marker segment is removed,
                                                    // backslashes are trimmed from both ends, and the
                                                    // result is joined to the project directory. For
                                                    // example, prjNameDirectory P and xrefPath
                                                    // \A\图纸文件\x.dwg give P\A\图纸文件\x.dwg.
                                                    if (!fullPath.Contains("专业图模型"))
                                                    {
                                                        //相对DWG文件路径
                                                        fullPath = Path.Combine(prjNameDirectory, xrefPath.Replace(@"\@#$图纸文件%^&\", "").Trim('\\'));
                                                    }
                                                    // GetXrefRelativePath receives the full path by ref,
                                                    // and its return value becomes the stored xref path.
                                                    btr.PathName = GetXrefRelativePath(dwgFilePath, ref fullPath, prjNameDirectory);
                                                    isSucc = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //处理光栅图像定义元素
                            try
                            {
                                // This block has its own try, so a failure while handling images
                                // is logged without losing the xref edits above; the outer commit
                                // still runs.
                                DBDictionary rasterImageDefs = DwgHelper.GetRasterImageDefs(db,dbTrans);
                                if (rasterImageDefs != null)
                                {
                                    foreach (DBDictionaryEntry item in rasterImageDefs)
                                    {
                                        string fullPath = null;
                                        // The helper supplies the image's resolved full path
                                        // through the ref parameter. Entries for which it returns
                                        // null are not raster definitions to process and are
                                        // skipped.
                                        RasterImageDef imageDef = DwgHelper.getRasterImageDef(dbTrans, item, ref fullPath, dwgFilePath, prjNameDirectory);
                                        if (imageDef == null)
                                        {
                                            continue;
                                        }
                                        // Image definitions go through the same folder filter and
                                        // file-name match as the xrefs above.
                                        if (fullPath.Contains(@"\图纸文件\"))
                                        {
                                            string fileName = Path.GetFileName(fullPath);
                                            foreach (string xrefPath in xrefPaths)
                                            {
                                                if (xrefPath.EndsWith(@"\图纸文件\" + fileName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    string file = xrefPath;
                                                    if (!file.Contains("专业图模型"))
                                                    {
                                                        //相对DWG文件路径
                                                        file = Path.Combine(prjNameDirectory, xrefPath.Replace(@"\@#$图纸文件%^&\", "").Trim('\\'));
                                                    }
                                                    imageDef.SourceFileName = GetXrefRelativePath(dwgFilePath, ref file, prjNameDirectory);
                                                    // fullPath is moved to the new location so that the
                                                    // normalisation step below checks the file that now
                                                    // backs the image.
                                                    fullPath = file;
                                                    isSucc = true;
                                                }
                                            }
                                        }
                                        // Every image definition is normalised, not only those
                                        // matched above. If the relative form differs from the
                                        // stored name, it is written back and the image is
                                        // reloaded. A definition matched above is compared against
                                        // its new name here, with fullPath holding the new
                                        // location.
                                        string newPath = GetXrefRelativePath(dwgFilePath, ref fullPath, prjNameDirectory);
                                        // The image is only touched when the relative form differs
                                        // from the stored name, ignoring case. Such a change does
                                        // not set isSucc, so on its own it does not trigger the
                                        // save.
                                        if (!string.IsNullOrEmpty(newPath) && !newPath.Equals(imageDef.SourceFileName, StringComparison.OrdinalIgnoreCase))
                                        {
                                            imageDef.SourceFileName = newPath;
                                            try
                                            {
                                                // The image is reloaded only if its file exists.
                                                // Load errors are swallowed so that one bad image
                                                // does not stop the remaining definitions.
                                                if (File.Exists(fullPath))
                                                {
                                                    imageDef.Load();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                        finally
                        {
                            // The transaction is committed even if matching threw partway, so
                            // edits made before the failure remain in the database.
                            dbTrans.Commit();
                        }
                    }
                }

                // Saving happens after the locker and transaction are disposed, so the file is
                // written with all changes committed. It is skipped when autoSave is false.
                if (isSucc && autoSave)
                {
                    DwgHelper.SaveAs(db, dwgFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Any exception in setup, transaction or save turns the result into false, even if
                // paths were already changed.
                isSucc = false;
            }
            finally
            {
                // The database is disposed only when GetDatabase reported that this call owns it.
                if (dbShouldDispose && db != null)
                {
                    db.Dispose();
                }
            }
            return isSucc;
        }

        /// <summary>
        /// 合图
        /// </summary>
        public static bool MergeDrawings(string toDwgFilePath,string prjNameDirectory, List<string> mergeDwgPaths, double spacing, int direction,bool autoSave, MethodInvoker beforeMerge)
        {

            // Inserts the content of each listed drawing into the target drawing. Direction 1
            // places the drawings in a row to the right; any other value stacks them downward.
            // Returns true if at least one drawing was inserted, even if a later step fails.
            bool changed = false;
            bool dispose = false;
            Database tarDb = null;
            try{

                prjNameDirectory = BIMHelper.CheckPrjNameDirectory(toDwgFilePath, prjNameDirectory);


                // The target is taken out of the list so that it is not merged into itself. The
                // match is exact and case-sensitive, and it changes the caller's list.
                if (mergeDwgPaths.Contains(toDwgFilePath))
                {
                    mergeDwgPaths.Remove(toDwgFilePath);
                }          
                object locker = DwgLocker.GetGlobalLocker(toDwgFilePath);
                lock (locker)
                {
                    using (DwgLocker dwgLocker = new DwgLocker(toDwgFilePath))
                    {
                        tarDb = DwgHelper.GetDatabase(toDwgFilePath, out dispose, true);
                        // The target's extents give the anchor point and the starting width; later
                        // placements are measured from the target's lower-left corner.
                        Extents3d objectExts = DwgHelper.GetExtents3d(toDwgFilePath, tarDb);
                        double width = DwgHelper.GetWidth(objectExts);
                        double height = DwgHelper.GetHeight(objectExts);
                        // pt stays fixed at the target's lower-left corner. pt2 tracks the lowest
                        // bottom edge reached so far when stacking downward.
                        Point3d pt = new Point3d(objectExts.MinPoint.X, objectExts.MinPoint.Y, 0);
                        Point3d pt2 = new Point3d(objectExts.MinPoint.X, objectExts.MinPoint.Y, 0);
                        foreach (string file in mergeDwgPaths)
                        {
                            if (beforeMerge != null)
                            {
                                // The callback runs once per source drawing, before that drawing's
                                // database is opened.
                                beforeMerge();
                            }
                            bool dispose2 = false;
                            Point3d pt3 = new Point3d();
                            Database db = DwgHelper.GetDatabase(file, out dispose2, true);
                            Extents3d srcObjectExts = DwgHelper.GetExtents3d(file, db);
                            double _width = DwgHelper.GetWidth(srcObjectExts);
                            double _height = DwgHelper.GetHeight(srcObjectExts);
                            // cha and cha2 are the source's offsets from the anchor. Subtracting
                            // them in the displacement moves the source's lower-left corner, not
                            // its origin, to the chosen spot.
                            double cha = srcObjectExts.MinPoint.X - pt.X;
                            double cha2 = srcObjectExts.MinPoint.Y - pt.Y;
                            // East example: target min (0,0) and width 100, spacing 10, source min
                            // (50,20) and width 40. Then pt3 is (60,-20), so the source's corner
                            // lands at (110,0), and width grows to 150 for the next drawing.
                            if (direction == 1)
                            {
                                //东南
                                pt3 = new Point3d(pt.X + width + spacing - cha, pt.Y - cha2, 0);
                                width = width + spacing + _width;
                            }
                            else
                            {
                                //正南
                                pt3 = new Point3d(pt.X - cha, pt2.Y - _height - spacing - cha2, 0);
                                // South example: target min (0,0), spacing 10, source height 30.
                                // The source's corner moves to (0,-40), so its top sits 10 below
                                // the target's bottom edge, and pt2.Y becomes -40.
                                pt2 = new Point3d(pt.X, pt2.Y - _height - spacing, 0);
                            }

                            Matrix3d mat = Matrix3d.Displacement(pt3 - pt);
                            // Database.Insert copies the source drawing's model-space content into
                            // the target, moved by the displacement from pt to pt3.
                            tarDb.Insert(mat, db, true);
                            changed = true;

                            // Source databases are disposed only when GetDatabase reported that
                            // this call owns them, so drawings already open in the editor stay
                            // open.
                            if (dispose2)
                            {
                                db.Dispose();
                            }
                        }
                        if (changed)
                        {
                            // Reference paths are updated only when something was inserted, and
                            // before the optional save.
                            UpdateXrefReferencePaths(toDwgFilePath, prjNameDirectory, false);
                            if (autoSave)
                            {
                                DwgHelper.SaveAs(tarDb, toDwgFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                // tarDb is disposed only when its GetDatabase call reported ownership; if that
                // call was never reached, dispose is still false.
                if (dispose)
                {
                    tarDb.Dispose();
                }
            }
            return changed;
        }


        /// <summary>
        /// 刷新
        /// </summary>
        public static void Refresh(string dwgFilePath)
        {
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            Refresh(arxDoc);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public static void Refresh(Document arxDoc)
        {
            if (arxDoc != null && arxDoc.Editor != null)
            {
            }
        }

        /// <summary>
        /// 重生成
        /// </summary>
        public static void Regen(string dwgFilePath)
        {
            // Looks up the open document for the path and regenerates it; if no document is found,
            // nothing happens.
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            Regen(arxDoc);
        }

        /// <summary>
        /// 重生成
        /// </summary>
        public static void Regen(Document arxDoc)
        {
            // Regeneration needs an editor, so a document without one is skipped silently.
            if (arxDoc != null && arxDoc.Editor != null)
            {
                arxDoc.Editor.Regen();
            }
        }

        /// <summary>
        /// 发送ReGen指令
        /// </summary>
        public static void SendRegenCommand()
        {
        }


        /// <summary>
        /// Widens a named block's frame to the left by (addLeng − 1) times its current width,
        /// editing the block definition in place. On success it returns the reference's new extents
        /// through minPoint and maxPoint, and optionally renames the block.
        /// </summary>
        public static bool SetAddLengBlockLines(string dwgFilePath, string blockName, float addLeng, string newBlockName, bool autoSave, out double[] minPoint, out double[] maxPoint, out string errorMessage)
        {
            minPoint = null;
            maxPoint = null;
            errorMessage = null;
            // A factor of 1 or less would not widen the frame, so such input is rejected before
            // the drawing is opened.
            if (addLeng <= 1)
            {
                errorMessage = "放大比例必须大于1";
                return false;
            }
            OpenDocument(dwgFilePath);
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc == null)
            {
                return false;
            }
            try
            {
                using (DwgLocker locker = new DwgLocker(arxDoc))
                {
                    using (DwgTransaction dbTrans = new DwgTransaction(arxDoc.Database, locker))
                    {
                        try
                        {
                            // The first block reference with this name supplies both the extents
                            // and the definition to edit; without one the method reports the
                            // missing name.
                            BlockReference xrefBlockRef = BlockHelper.GetBlockReference(dwgFilePath, arxDoc.Database, dbTrans, OpenMode.ForRead, blockName);
                            if (xrefBlockRef == null)
                            {
                                errorMessage = "当前DWG中不存在块参照：" + blockName; ;
                                // This early return still runs the finally below, so the
                                // transaction is committed and, with autoSave, the drawing is
                                // saved even though nothing changed.
                                return false;
                            }
                            List<Line> lstVLines = new List<Line>();
                            List<Line> lstHLines = new List<Line>();
                            List<Entity> lstMoveEnt = new List<Entity>();
                            List<Polyline> lstPLines = new List<Polyline>();

                            // Thresholds come from the reference's extents, while the entities
                            // tested against them are read from the block definition.
                            Extents3d extents_1 = DwgHelper.GetExtents3d(xrefBlockRef);

                            BlockTableRecord xrefBtr = dbTrans.GetObject(xrefBlockRef.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;

                            double width = DwgHelper.GetWidth(extents_1);
                            double height = DwgHelper.GetHeight(extents_1);

                            // Two thirds of the width and height separate long frame lines from
                            // other content. minX2 is two thirds of the minimum X coordinate
                            // itself, not of an offset.
                            double width2 = width * 2 / 3;
                            double height2 = height * 2 / 3;
                            double minX2 = extents_1.MinPoint.X * 2 / 3;

                            double width_Add = width * addLeng;
                            // addLeng2 is the leftward growth. For example, width 300 and addLeng
                            // 1.5 give 150, with width2 = 200 as the long-line threshold.
                            double addLeng2 = width * (addLeng - 1);

                            foreach (ObjectId btrObjId in xrefBtr)
                            {
                                Entity ent = dbTrans.GetObject(btrObjId, OpenMode.ForWrite) as Entity;
                                // Erased or disposed entries in the definition are skipped so that
                                // they are neither classified nor moved.
                                if (ent.IsDisposed || ent.IsErased)
                                {
                                    continue;
                                }
                                try
                                {
                                    Extents3d extents_2 = DwgHelper.GetExtents3d(ent);
                                    //底线框
                                    if (ent is Line)
                                    {
                                        Line line = ent as Line;
                                        double c1 = Math.Abs(line.StartPoint.X - line.EndPoint.X);
                                        double c2 = Math.Abs(line.StartPoint.Y - line.EndPoint.Y);
                                        // Lines spanning more than width2 in X go to lstVLines.
                                        // Lines spanning more than height2 in Y that start left of
                                        // minX2 go to lstHLines. Other lines lying partly left of
                                        // minX2 are moved whole.
                                        if (c1 > width2)
                                        {
                                            lstVLines.Add(line);
                                        }
                                        else if (c2 > height2 && line.StartPoint.X < minX2)
                                        {
                                            lstHLines.Add(line);
                                        }
                                        else if(extents_2.MinPoint.X<minX2)
                                        {
                                            lstMoveEnt.Add(ent);
                                        }
                                    }
                                    else if (ent is Polyline)
                                    {
                                        Polyline pl = ent as Polyline;
                                        // Polylines wider than width2 count as frame outlines and
                                        // are rebuilt. Narrower ones left of minX2 are moved like
                                        // other content.
                                        if (DwgHelper.GetWidth(extents_2) > width2)
                                        {
                                            lstPLines.Add(pl);
                                        }
                                        else if (extents_2.MinPoint.X < minX2)
                                        {
                                            lstMoveEnt.Add(ent);
                                        }
                                    }
                                    else if (extents_2.MinPoint.X < minX2)
                                    {
                                        // Any other entity type is moved only when its extents
                                        // reach left of minX2; entities to the right stay where
                                        // they are.
                                        lstMoveEnt.Add(ent);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one entity is logged and that entity is left
                                    // out, so classification continues with the rest.
                                    Log.Write(ex);
                                }
                            }

                            // Wide polylines take precedence: when any exist, the line lists are
                            // ignored, and lines change only when both line lists are non-empty.
                            if (lstPLines.Count>0)
                            {
                                foreach (Polyline pl in lstPLines)
                                {
                                    double bulgeStart = pl.GetBulgeAt(0);
                                    double startWidth = pl.GetStartWidthAt(0);
                                    double endWidth = pl.GetEndWidthAt(0);
                                    Extents3d plExtents = DwgHelper.GetExtents3d(pl);
                                    Polyline newPl = new Polyline();
                                    // The replacement is a closed rectangle traced top-right,
                                    // bottom-right, bottom-left, top-left, with its left edge
                                    // moved out by addLeng2. All four vertices reuse the first
                                    // vertex's bulge and widths.
                                    newPl.AddVertexAt(0, new Point2d(plExtents.MaxPoint.X, plExtents.MaxPoint.Y), bulgeStart, startWidth, endWidth);
                                    newPl.AddVertexAt(1, new Point2d(plExtents.MaxPoint.X, plExtents.MaxPoint.Y - DwgHelper.GetHeight(plExtents)), bulgeStart, startWidth, endWidth);
                                    newPl.AddVertexAt(2, new Point2d(plExtents.MinPoint.X - addLeng2, plExtents.MaxPoint.Y - DwgHelper.GetHeight(plExtents)), bulgeStart, startWidth, endWidth);
                                    newPl.AddVertexAt(3, new Point2d(plExtents.MinPoint.X - addLeng2, plExtents.MaxPoint.Y), bulgeStart, startWidth, endWidth);

                                    newPl.Closed = true;

                                    xrefBtr.AppendEntity(newPl);
                                    dbTrans.AddNewlyCreatedDBObject(newPl, true);
                                    // The original polyline is erased only after its replacement
                                    // has been appended to the same definition.
                                    pl.Erase(true);
                                }
                            }
                            else if (lstVLines.Count > 0 && lstHLines.Count > 0)
                            {
                                foreach (Line line in lstVLines)
                                {
                                    // Only the endpoint with the smaller X moves left, so a long
                                    // line keeps its right end and gains length addLeng2.
                                    if (line.StartPoint.X < line.EndPoint.X)
                                    {
                                        line.StartPoint = new Point3d(line.StartPoint.X - addLeng2, line.StartPoint.Y, line.StartPoint.Z);
                                    }
                                    else
                                    {
                                        line.EndPoint = new Point3d(line.EndPoint.X - addLeng2, line.EndPoint.Y, line.EndPoint.Z);
                                    }
                                }
                                foreach (Line line in lstHLines)
                                {
                                    // Tall lines move as a whole, shifting the left side of the
                                    // frame outward.
                                    line.StartPoint = new Point3d(line.StartPoint.X - addLeng2, line.StartPoint.Y, line.StartPoint.Z);
                                    line.EndPoint = new Point3d(line.EndPoint.X - addLeng2, line.EndPoint.Y, line.EndPoint.Z);
                                }
                            }
                            foreach (Entity ent in lstMoveEnt)
                            {
                                Extents3d extents_2 = DwgHelper.GetExtents3d(ent);
                                Point3d srcPoint = extents_2.MinPoint;
                                Point3d dstPoint = new Point3d(srcPoint.X - addLeng2, srcPoint.Y, srcPoint.Z);
                                // The displacement works out to (−addLeng2, 0, 0), so content near
                                // the left edge keeps its place relative to the moved frame side.
                                ent.TransformBy(Matrix3d.Displacement(dstPoint - srcPoint));
                            }
                            if (!string.IsNullOrEmpty(newBlockName))
                            {
                                // Renaming changes the block definition's name, which every
                                // reference to this definition shares.
                                xrefBtr.Name = newBlockName;
                            }

                            //设置成功返回新的范围
                            Extents3d newExtents = DwgHelper.GetExtents3d(xrefBlockRef);
                            // Extents are read again after the edits so that the caller gets the
                            // widened bounds in drawing coordinates.
                            minPoint = newExtents.MinPoint.ToArray();
                            maxPoint = newExtents.MaxPoint.ToArray();
                        }
                        finally{
                            // The commit and optional save run on every exit from the inner try,
                            // including the early return and exceptions; in the exception case the
                            // outer catch then returns false.
                            dbTrans.Commit();
                            if (autoSave)
                            {
                                DwgHelper.SaveAs(arxDoc.Database, dwgFilePath);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // On failure the exception's message is handed back to the caller alongside the
                // false result.
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 获取图纸参照层级
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="prjNameDirectory"></param>
        /// <returns></returns>
        public static int GetXrefLevels(string dwgFilePath,string prjNameDirectory)
        {
            // Returns the deepest nesting level of xrefs inside the project directory, or 0 when
            // the host has none. If the drawing is not open as a document, its xrefs are read
            // read-only.
            int levels = 0;
            bool dbShouldDispose = false;
            Database db = null;
            try
            {
                Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                Dictionary<string, int> xrefLevels = new Dictionary<string, int>();
                using (new DwgLocker(arxDoc))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out dbShouldDispose, false);
                    // arxDoc == null selects read-only xref loading for the host's own references;
                    // nested calls below pass false.
                    CalcXrefLevels(db, arxDoc == null, 0, xrefLevels,prjNameDirectory);

                    // The result is the largest recorded level. For example, host A refs B and B
                    // refs C: A records 1 and B records 2, while C has no xrefs and records
                    // nothing, so the result is 2.
                    foreach (string level in xrefLevels.Keys)
                    {
                        levels = Math.Max(xrefLevels[level], levels);
                    }
                }
            }
            finally
            {
                // This method has no catch, so exceptions reach the caller after the owned
                // database is disposed.
                if (dbShouldDispose)
                {
                    db.Dispose();
                }
            }
            return levels;
        }

        /// <summary>
        /// 计算参照层级
        /// </summary>
        /// <param name="db"></param>
        static void CalcXrefLevels(Database db, bool openFileReadOnly, int parentLevel, Dictionary<string,int> xrefLevels,string prjNameDirectory)
        {
            // Drawings outside the project directory are ignored, together with everything they
            // reference; the prefix test ignores case.
            if (!db.Filename.StartsWith(prjNameDirectory, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            using (DwgLocker locker = new DwgLocker(db.Filename))
            {
                using (DwgTransaction dbTrans = new DwgTransaction(db, locker))
                {
                    try
                    {
                        XrefGraph xrefGraph = DwgHelper.GetHostDwgXrefGraph(db, openFileReadOnly);
                        if (xrefGraph != null)
                        {
                            // A graph with only the host node means there are no xrefs; this
                            // drawing then records no level, and the return still commits through
                            // finally.
                            if (xrefGraph.NumNodes <= 1)
                            {
                                return;
                            }
                            int myLevel = parentLevel + 1;
                            // Levels are keyed by the lower-cased file name, which gives the
                            // visited check below a case-insensitive match.
                            xrefLevels[db.Filename.ToLower()] = myLevel;

                            //处理块参照子文件
                            for (int i = 1; i < xrefGraph.NumNodes; i++)
                            {
                                XrefGraphNode xrefNode = xrefGraph.GetXrefNode(i);
                                if (xrefNode == null)
                                {
                                    continue;
                                }
                                BlockTableRecord btr = (BlockTableRecord)dbTrans.GetObject(xrefNode.BlockTableRecordId, OpenMode.ForWrite);

                                
                                
                                if (DwgHelper.IsXrefBlockTableRecord(btr))
                                {
                                    Database xrefDb = btr.GetXrefDatabase(openFileReadOnly);
                                    // Already-recorded drawings are not entered again. This stops
                                    // cycles, and a drawing reached by two routes keeps the level
                                    // from whichever route visited it first.
                                    if (xrefDb != null && xrefDb != db && !xrefLevels.ContainsKey(xrefDb.Filename.ToLower()))
                                    {
                                        // Nested databases are walked with openFileReadOnly false,
                                        // and the child's level is one more than this drawing's.
                                        CalcXrefLevels(xrefDb, false, myLevel, xrefLevels, prjNameDirectory);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The transaction is committed on every exit, including the early return,
                        // because it sits in finally.
                        dbTrans.Commit();
                    }
                }
            }
        }
    }
}
