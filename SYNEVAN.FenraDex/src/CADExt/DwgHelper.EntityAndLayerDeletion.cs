/*
 * Deletes entities chosen by handle, layers, raster image definitions and unused layer records
 * from DWG databases, and looks up open drawings by path. Each path-based entry point holds the
 * global monitor from DwgLocker.GetGlobalLocker and a DwgLocker, then gets a Database from
 * GetDatabase. It works inside a DwgTransaction that is committed in a finally block. It calls
 * SaveAs only when something changed and saving was asked for, and disposes the Database when
 * GetDatabase reported isOpen. Entities are first collected as ObjectIds during a read-only
 * GetEntityRecords callback, then reopened ForWrite and handed to EraseEntity, which also cleans
 * up block definitions, xrefs and image definitions left unused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Threading;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        #region 新增方法，删除实体方法DeleteEntity不能删除删除Xref中的实体；不能没有扩展数据的Mtext
        /// <summary>
        /// Erases every entity whose handle value appears in containHandles and returns true when
        /// at least one erase succeeded. Monitor is re-entrant, so helpers in this file that lock
        /// the same object again on the same thread do not block.
        /// </summary>
        public static bool DeleteEntity(string dwgFilePath, List<long> containHandles, bool autoSave)
        {
            CadUtility.DoCancel();
            bool deleted = false;
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(globalLocker);
            try
            {
                bool isOpen = false;
                // Read once and passed to every EraseEntity call, where it only affects whether an
                // emptied non-xref block definition may be erased.
                bool isTangent = CadUtility.CheckIsInTangent();

                Database db = GetDatabase(dwgFilePath, out isOpen, true);
                using (DwgLocker dLocker = new DwgLocker(dwgFilePath))
                {
                    using (DwgTransaction trans = new DwgTransaction(db, dLocker))
                    {
                        try
                        {
                            // Ids are gathered during a read-only traversal and erased afterwards,
                            // so no block table record is changed while it is being enumerated,
                            // and objects are opened ForWrite only when they will really be
                            // erased.
                            List<ObjectId> delEntityIds = new List<ObjectId>();
                            GetEntityRecords(dwgFilePath, db, trans, OpenMode.ForRead, true, (d, s, t, p, f, c) =>
                            {
                                if (c.Cancel)
                                {
                                    return;
                                }
                                Handle pHandle = p.Handle;
                                // Matching uses the numeric Handle.Value, so the list holds
                                // decimal longs: handle 2A has Value 42, and 42 must be in the
                                // list for that entity to be erased.
                                if (!containHandles.Contains(pHandle.Value))
                                {
                                    return;
                                }
                                delEntityIds.Add(p.Id);
                            });

                            // Distinct stops the same id from being erased twice, which can happen
                            // when the traversal descends into one block definition through two
                            // references and reports its entities twice.
                            foreach (ObjectId pId in delEntityIds.Distinct())
                            {
                                // The false argument asks GetObject not to open erased objects,
                                // and EraseEntity also returns early for an object that is already
                                // erased.
                                DBObject dbObj = trans.GetObject(pId, OpenMode.ForWrite, false);
                                if (dbObj != null)
                                {
                                    // Each erase has its own try, so one failure is logged and the
                                    // loop goes on; deleted turns true on the first success and
                                    // stays true.
                                    try
                                    {
                                        EraseEntity(db, trans, dbObj, isTangent);
                                        deleted = true;
                                    }
                                    catch (System.Exception ea)
                                    { Log.Write(ea); }
                                }
                            }
                        }
                        finally
                        {
                            // Committing in finally keeps every erase made before an exception;
                            // the exception still reaches the caller once the cleanup and
                            // Monitor.Exit have run.
                            trans.Commit();
                            // The save comes after the commit so it writes the committed state;
                            // nothing is saved when no erase succeeded or autoSave is false.
                            if (deleted && autoSave)
                            {
                                SaveAs(db, dwgFilePath);
                            }
                            try
                            {
                                // Disposal depends only on the isOpen flag set by GetDatabase;
                                // errors while disposing are swallowed so they cannot hide the
                                // result or an earlier exception.
                                if (isOpen && db != null)
                                {
                                    db.Dispose();
                                }
                            }
                            catch { }
                        }
                    }
                }

            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
            return deleted;
        }

        /// <summary>
        /// Same flow as DeleteEntity, with an extra filter: when ignoreXrefs is true, objects whose
        /// IsFromExternalReference is true are never erased, even if their handle is listed.
        /// </summary>
        public static bool DeleteEntity2(string dwgFilePath, List<long> deleteHandles, bool ignoreXrefs, bool autoSave)
        {
            CadUtility.DoCancel();
            bool deleted = false;
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(globalLocker);
            try
            {
                bool isOpen = false;
                Database db = GetDatabase(dwgFilePath, out isOpen, true);
                using (DwgLocker dLocker = new DwgLocker(dwgFilePath))
                {
                    using (DwgTransaction trans = new DwgTransaction(db, dLocker))
                    {
                        try
                        {
                            // Here the flag is read inside the try, after the transaction has been
                            // started.
                            bool isTangent = CadUtility.CheckIsInTangent();
                            List<ObjectId> delEntityIds = new List<ObjectId>();
                            GetEntityRecords(dwgFilePath, db, trans, OpenMode.ForRead, true, (d, s, t, p, f, c) =>
                            {
                                if (c.Cancel)
                                {
                                    return;
                                }

                                // The xref test runs before the handle test, so an excluded object
                                // is dropped even if its handle value is in deleteHandles.
                                if (ignoreXrefs && p.IsFromExternalReference)
                                {
                                    return;
                                }
                                Handle pHandle = p.Handle;
                                if (!deleteHandles.Contains(pHandle.Value))
                                {
                                    return;
                                }
                                delEntityIds.Add(p.Id);
                            });

                            foreach (ObjectId pId in delEntityIds.Distinct())
                            {
                                DBObject dbObj = trans.GetObject(pId, OpenMode.ForWrite, false);
                                if (dbObj != null)
                                {
                                    try
                                    {
                                        EraseEntity(db, trans, dbObj, isTangent);
                                        deleted = true;
                                    }
                                    catch (System.Exception ea)
                                    { Log.Write(ea); }
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();
                            if (deleted && autoSave)
                            {
                                SaveAs(db, dwgFilePath);
                            }

                            try
                            {
                                if (isOpen && db != null)
                                {
                                    db.Dispose();
                                }
                            }
                            catch { }
                        }
                    }
                }

            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
            return deleted;
        }
        #endregion

        #region 新增方法：删除一定范围的图层
        /// <summary>
        /// 删除指定范围的图层
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="deleteLayers"></param>
        /// <returns></returns>
        public static bool DeleteLayers(string dwgFilePath, List<string> deleteLayers)
        {
            // Passes autoSave false, so the changes are committed but this call never saves the
            // file.
            return DeleteLayers(dwgFilePath, deleteLayers, false);
        }

        /// <summary>
        /// 删除指定范围的图层
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="deleteLayers"></param>
        /// <param name="autoSave"></param>
        /// <returns></returns>
        public static bool DeleteLayers(string dwgFilePath, List<string> deleteLayers, bool autoSave)
        {
            // The database lookup, commit, optional save and disposal follow the same order as in
            // DeleteEntity; the layer work itself is done by the DeleteLayers overload that takes
            // a transaction.
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(globalLocker);
            try
            {
                using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
                {
                    bool isOpen = false;
                    bool success = false;
                    Database db = GetDatabase(dwgFilePath, out isOpen, true);
                    using (DwgTransaction acTrans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // That overload's result is the only thing deciding whether SaveAs
                            // runs.
                            success = DeleteLayers(db, acTrans, deleteLayers);
                        }
                        finally
                        {
                            // The commit runs even if DeleteLayers throws, keeping any partial
                            // deletion; no save happens then, because success is still false.
                            acTrans.Commit();
                            if (success && autoSave)
                            {
                                SaveAs(db, dwgFilePath);
                            }
                            if (isOpen && db != null)
                            {
                                db.Dispose();
                            }
                        }
                    }
                    // Returning inside the using block disposes the DwgLocker first; the global
                    // monitor is released afterwards by the outer finally.
                    return success;
                }
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }


        #endregion

        #region 函数方法

        /// <summary>
        /// 遍历块表记录中的实体，必要时递归进入块参照
        /// </summary>
        private static void GetBlockEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, BlockTable blockTable, ObjectId blockRecordId, string recordName, bool recursive, AfterGetEntityRecord afterGet)
        {
            // Walks one block table record, giving each usable entity to afterGet and, when
            // recursive is true, descending into the definition behind every block reference.
            // Failures on one entity are logged and do not stop the walk.
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(globalLocker);
            try
            {
                try
                {
                    // The record is opened in the caller's mode, and the entities are later opened
                    // in that same mode.
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(blockRecordId, openMode);
                    if (btr == null)
                    {
                        return;
                    }
                    foreach (ObjectId entId in btr)
                    {
                        if (entId.IsNull || entId.IsErased)
                        {
                            continue;
                        }
                        try
                        {
                            // In ForWrite mode each entity is first opened ForRead to check its
                            // layer, and entities on locked, disposed, erased or erase-toggled
                            // layers are skipped, because AutoCAD refuses to open an entity on a
                            // locked layer for write.
                            if (openMode == OpenMode.ForWrite)
                            {
                                Entity ent = trans.GetObject(entId, OpenMode.ForRead) as Entity;
                                if (ent == null)
                                {
                                    continue;
                                }
                                LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(ent.LayerId, OpenMode.ForRead);
                                if (ltr == null)
                                {
                                    continue;
                                }
                                if (ltr.IsLocked || ltr.IsDisposed)
                                {
                                    continue;
                                }
                                if (ltr.IsErased || ltr.IsEraseStatusToggled)
                                {
                                    continue;
                                }
                            }
                            DBObject dbObj = trans.GetObject(entId, openMode);
                            // Objects that cannot be opened or are already erased or disposed are
                            // skipped, so they reach neither the callback nor the recursion.
                            if (dbObj == null || dbObj.IsErased || dbObj.IsDisposed)
                            {
                                continue;
                            }
                            if (afterGet != null)
                            {
                                // When a callback is given, a block reference whose definition is
                                // null, erased or cannot be opened is skipped entirely; the
                                // continue also bypasses the recursion below.
                                if (dbObj is BlockReference)
                                {
                                    BlockReference br = dbObj as BlockReference;
                                    if (br.BlockTableRecord.IsNull || br.BlockTableRecord.IsErased)
                                    {
                                        continue;
                                    }
                                    BlockTableRecord refBtr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                    if (refBtr == null || refBtr.IsDisposed || refBtr.IsErased)
                                    {
                                        continue;
                                    }
                                }
                                // A new CancelEventArgs is made for each entity; a callback that
                                // sets Cancel stops the loop over this record only, and a caller
                                // further up the recursion goes on with its next entity.
                                CancelEventArgs args = new CancelEventArgs(false);
                                afterGet(trans, blockTable, btr, dbObj, recordName, args);
                                if (args.Cancel)
                                {
                                    break;
                                }
                            }
                            if (recursive && dbObj is BlockReference)
                            {
                                BlockReference subRef = dbObj as BlockReference;
                                // The same recordName is passed down, so entities found in nested
                                // blocks are reported under the top-level record's name; a
                                // definition referenced three times is walked three times.
                                GetBlockEntityRecords(dwgFilePath, db, trans, openMode, blockTable, subRef.BlockTableRecord, recordName, recursive, afterGet);
                            }
                        }
                        catch (System.Exception ea)
                        {
                            // Per-entity failures are logged here and the walk moves to the next
                            // id; the outer catch covers failures when opening the record itself.
                            Log.Write(ea);
                        }
                    }
                }
                catch (System.Exception ea)
                {
                    Log.Write(ea);
                }
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }

        /// <summary>
        /// 获取Document: AutoCAD文件
        /// </summary>
        /// <param name="dwgFilePath">文件路径</param>
        /// <returns>文件路径若为空,返回当前应用图文件</returns>
        public static Document GetArxDocument(string dwgFilePath)
        {
            // Returns the open Document whose Name equals dwgFilePath, ignoring case, or the
            // active document when the path is null or empty; otherwise null.
            Document newDoc = null;
            object globalLocker = DwgLocker.GetGlobalLocker();
            Monitor.Enter(globalLocker);
            try
            {
                try
                {
                    // Errors raised while enumerating the document manager are swallowed, leaving
                    // newDoc null or set to the match found so far.
                    foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager)
                    {
                        if (doc.Name.Equals(dwgFilePath, StringComparison.OrdinalIgnoreCase))
                        {
                            newDoc = doc;
                            break;
                        }
                    }
                }
                catch { }
                // This check runs after the search, so a null or empty path always yields
                // MdiActiveDocument, even if the loop had found a match.
                if (string.IsNullOrEmpty(dwgFilePath))
                {
                    newDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                }
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
            return newDoc;
        }

        /// <summary>
        /// 判断子路径下的Dwg是否打开
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public static bool CheckIsOpenSubFiles(string folderPath)
        {
            bool isOpen = false;
            object globalLocker = DwgLocker.GetGlobalLocker();
            Monitor.Enter(globalLocker);
            try
            {
                // Walks the documents of the COM application object and stops at the first
                // FullName that starts with folderPath, ignoring case; "D:\Proj" matches
                // "D:\Proj\sub\a.dwg". The test compares plain strings, not folders.
                foreach (AcadDocument doc in CadApp.s_CadApp.Documents)
                {
                    if (doc.FullName.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase))
                    {
                        isOpen = true;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
            return isOpen;
        }

        /// <summary>
        /// 获取AcadDocument文件
        /// </summary>
        /// <param name="dwgFilePath">文件路径</param>
        /// <returns>null返回文件路径不存在</returns>
        public static AcadDocument GetAcadDocument(string dwgFilePath)
        {
            // Finds an open document through the COM Documents collection by exact FullName,
            // ignoring case. Any exception during the search is swallowed, so the result is null
            // or the match.
            AcadDocument newDoc = null;
            object globalLocker = DwgLocker.GetGlobalLocker();
            Monitor.Enter(globalLocker);
            try
            {
                foreach (AcadDocument doc in CadApp.s_CadApp.Documents)
                {
                    if (doc.FullName.Equals(dwgFilePath, StringComparison.OrdinalIgnoreCase))
                    {
                        newDoc = doc;
                        break;
                    }
                }
            }
            catch { }
            finally
            {
                Monitor.Exit(globalLocker);
            }
            return newDoc;
        }


        /// <summary>
        /// Purges unused non-xref layers and, when purgeBlock is true, unused block definitions,
        /// then saves only if autoSave is set and either purge reported true.
        /// </summary>
        public static void PurgeDwgData(string dwgFilePath, bool purgeBlock, bool autoSave)
        {
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(globalLocker);
            try
            {
                bool isOpen = false;
                bool purgeData = false;
                bool purgeBD = false;
                using (DwgLocker e = new DwgLocker(dwgFilePath))
                {
                    Database db = GetDatabase(dwgFilePath, out isOpen, true);
                    using (DwgTransaction acTrans = new DwgTransaction(db, e))
                    {
                        try
                        {
                            // The two-argument overload passes ignore_XrefLayers true, so layers
                            // that belong to an xref are never offered to the purge.
                            purgeData = PurgeDwgData(db, acTrans);
                            if (purgeBlock)
                            {
                                purgeBD = BlockHelper.PurgeBlockTableRecords(db, acTrans);
                            }
                        }
                        finally
                        {
                            // Committed in finally, so a purge that throws still keeps what it had
                            // erased; no save happens in that case.
                            acTrans.Commit();

                            if ((purgeData || purgeBD) && autoSave)
                            {
                                SaveAs(db, dwgFilePath);
                            }

                            if (isOpen && db != null)
                            {
                                db.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }

        //清理DWG图形中无用数据
        public static bool PurgeDwgData(Database db, DwgTransaction acTrans)
        {
            return PurgeDwgData(db, acTrans, true);
        }

        /// <summary>
        /// A layer counts as an xref layer when AutoCAD marks it dependent or its name contains the
        /// xref separator, for example "Site|Roads".
        /// </summary>
        public static bool CheckIsXrefLayer(LayerTableRecord ltr)
        {
            return ltr.IsDependent || ltr.Name.Contains("|");
        }

        //清理DWG图形中无用数据
        public static bool PurgeDwgData(Database db, DwgTransaction acTrans, bool ignore_XrefLayers)
        {
            // Offers every layer record to the purge except, when ignore_XrefLayers is true, xref
            // layers. Returns the purge overload's result, or false after logging an exception.
            object globalLocker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(globalLocker);
            try
            {
                try
                {
                    LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                    List<string> xrefLayerNames = new List<string>();
                    foreach (ObjectId per in acLyrTbl)
                    {
                        LayerTableRecord acLyrTblRec = acTrans.GetObject(per, OpenMode.ForRead) as LayerTableRecord;
                        // Example: layers "0", "Walls" and "Site|Roads" with ignore_XrefLayers
                        // true put only "0" and "Walls" into acObjIdColl; the purge then keeps
                        // whichever of them are still referenced.
                        if (ignore_XrefLayers && null != acLyrTblRec && CheckIsXrefLayer(acLyrTblRec))
                        { xrefLayerNames.Add(acLyrTblRec.Name); }
                        else acObjIdColl.Add(per);
                    }
                    return PurgeDwgData(db, acObjIdColl, acTrans);
                }
                catch (System.Exception ea)
                {
                    Log.Write(ea);
                }
                return false;
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }

        /// <summary>
        /// Purges and erases the given symbol table records, using acTrans or, when it is null, a
        /// DwgLocker and DwgTransaction created here.
        /// </summary>
        public static bool PurgeDwgData(Database db, ObjectIdCollection purgeIds, DwgTransaction acTrans)
        {
            object globalLocker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(globalLocker);
            try
            {
                // An empty collection returns false before any locker or transaction is created.
                if (purgeIds.Count == 0)
                {
                    return false;
                }
                bool isDispose = false;

                DwgLocker dLocker = null;
                if (acTrans == null)
                {
                    dLocker = new DwgLocker(db.Filename);
                    acTrans = new DwgTransaction(db, dLocker);
                    isDispose = true;
                }
                try
                {
                    // Database.Purge removes from purgeIds, in place, every id that is still
                    // referenced, so the loop below erases only records nothing uses: with layers
                    // Walls (used) and Old (unused), only Old is left and erased.
                    db.Purge(purgeIds);

                    foreach (ObjectId per in purgeIds)
                    {
                        SymbolTableRecord str = acTrans.GetObject(per, OpenMode.ForWrite) as SymbolTableRecord;
                        // Each erase is isolated, so a record that cannot be opened or erased is
                        // skipped without a message.
                        try { str.Erase(true); }
                        catch { }
                    }
                }
                catch (System.Exception ea)
                {
                    Log.Write(ea);
                }
                finally
                {
                    // A transaction created here is committed and disposed.
                    if (isDispose)
                    {
                        acTrans.Commit();
                        acTrans.Dispose();
                    }

                    // The locker is disposed after the transaction it backs has been committed and
                    // disposed.
                    if (dLocker != null)
                    {
                        dLocker.Dispose();
                    }
                }
                // True only means the collection was non-empty on entry; it is also returned when
                // Purge removed every id or an exception was logged.
                return true;
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }

        //删除图层
        public static bool DeleteLayer(string dwgFilePath, string layerName)
        {
            // Delegates with doSave false; a drawing reported as isOpen is still saved after a
            // successful deletion.
            return DeleteLayer(dwgFilePath, layerName, false);
        }

        //删除图层
        public static bool DeleteLayer(string dwgFilePath, string layerName, bool doSave)
        {
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(globalLocker);
            try
            {
                bool isOpen = false;
                bool success = false;
                Database db = null;
                try
                {
                    // The document is looked up before the database is loaded; it is used later to
                    // build the DwgLocker that guards the save.
                    Document doc = GetArxDocument(dwgFilePath);

                    db = GetDatabase(dwgFilePath, out isOpen, true);
                    // A null database returns false; the finally below still runs, but with db
                    // null it disposes nothing.
                    if (db == null)
                    {
                        return false;
                    }

                    using (DwgLocker dLocker = new DwgLocker(db.Filename))
                    {
                        using (DwgTransaction acTrans = new DwgTransaction(db, dLocker))
                        {
                            try
                            {
                                if (doc != null)
                                {
                                    success = DeleteLayer(db, acTrans, layerName);
                                }
                                else
                                {
                                    success = DeleteLayer(db, acTrans, layerName);
                                }
                            }
                            finally
                            {
                                acTrans.Commit();
                            }
                        }
                    }

                    // The save runs after the transaction has been committed and disposed and its
                    // locker released, and only when deletion succeeded and either isOpen or
                    // doSave is true.
                    if ((isOpen || doSave) && success)
                    {
                        using (DwgLocker dwgLocker = new DwgLocker(doc))
                        {
                            SaveAs(db, dwgFilePath);
                        }
                    }
                }
                catch (System.Exception ea)
                { Log.Write(ea); }
                finally
                {
                    // Disposal is in the finally so the database is released on both the normal
                    // and the failing path whenever isOpen is true.
                    if (isOpen && db != null)
                    {
                        db.Dispose();
                    }
                }
                return success;
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }

        /// <summary>
        /// 获取指定DWG图形中的RasterImageDef
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static DBDictionary GetRasterImageDefs(Database db, DwgTransaction trans)
        {
            // Returns null when the drawing's image dictionary id is null or erased. Otherwise the
            // dictionary is opened ForWrite, so callers such as EraseRasterImage can remove
            // entries from it.
            ObjectId imgDicId = RasterImageDef.GetImageDictionary(db);
            if (imgDicId.IsNull || imgDicId.IsErased)
            {
                return null;
            }
            else
            {
                return trans.GetObject(imgDicId, OpenMode.ForWrite) as DBDictionary;
            }
        }

        /// <summary>
        /// Returns a live RasterImageDef together with its resolved file path, or null when the
        /// definition is erased, has no file name or no image refers to it.
        /// </summary>
        public static RasterImageDef getRasterImageDef(DwgTransaction trans, DBDictionaryEntry entry, ref string imgDefFullPath, string dwgFilePath, string prjNameDirectory)
        {
            bool pObj;
            RasterImageDef pRasterDef;
            pObj = false;
            pRasterDef = trans.GetObject(entry.Value, OpenMode.ForWrite) as RasterImageDef;
            if (pRasterDef == null || pRasterDef.IsErased)
            {
                return null;
            }
            // ActiveFileName is preferred, and SourceFileName is used only when it is null or
            // empty.
            imgDefFullPath = string.IsNullOrEmpty(pRasterDef.ActiveFileName) ? pRasterDef.SourceFileName : pRasterDef.ActiveFileName;
            // imgDefFullPath has already been written through ref when null is returned for a
            // definition no image refers to; the locked flag from GetEntityCount is not used.
            if (string.IsNullOrEmpty(imgDefFullPath) || pRasterDef.GetEntityCount(out pObj) == 0)
            {
                return null;
            }
            // The path goes through CadUtility.GetXrefFullPath only when both dwgFilePath and
            // prjNameDirectory are non-empty; otherwise the stored name is returned unchanged.
            if (!string.IsNullOrEmpty(dwgFilePath) && !string.IsNullOrEmpty(prjNameDirectory))
            {
                imgDefFullPath = CadUtility.GetXrefFullPath(dwgFilePath, imgDefFullPath, prjNameDirectory);
            }
            return pRasterDef;
        }

        /// <summary>
        /// Erases one object and cleans up what it depended on: a raster image's unused
        /// definitions, an xref that has no references left, or a block definition that has no
        /// references left.
        /// </summary>
        public static void EraseEntity(Database db, DwgTransaction trans, DBObject dbObj, bool isTangent)
        {
            if (dbObj.IsErased)
            {
                return;
            }
            if (dbObj is RasterImage)
            {
                RasterImage raster = dbObj as RasterImage;
                EraseRasterImage(db, trans, raster);
            }
            else if (dbObj is BlockReference)
            {
                BlockReference br = dbObj as BlockReference;

                if (!br.BlockTableRecord.IsNull && !br.BlockTableRecord.IsErased)
                {
                    // The definition is opened ForWrite because it may be erased or detached below
                    // once this reference is gone.
                    BlockTableRecord btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false) as BlockTableRecord;

                    if (IsXrefBlockTableRecord(btr))
                    {
                        br.Erase(true);
                        // The count is taken after the erase, so the reference just removed does
                        // not keep the definition alive: with two references to an xref, erasing
                        // one leaves a count of 1 and no detach, and erasing the second gives 0
                        // and detaches the xref.
                        ObjectIdCollection ids = btr.GetBlockReferenceIds(true, false);
                        if (ids.Count == 0)
                        {
                            db.DetachXref(btr.Id);
                        }
                    }
                    else
                    {
                        br.Erase(true);
                        // A non-xref definition is erased only when
                        // BlockHelper.IsEnablePurgeBlockName allows its name for the given
                        // isTangent and no references remain.
                        if (BlockHelper.IsEnablePurgeBlockName(btr.Name, isTangent))
                        {
                            ObjectIdCollection ids = btr.GetBlockReferenceIds(true, false);
                            if (ids.Count == 0)
                            {
                                btr.Erase(true);
                            }
                        }
                    }
                }
                else
                {
                    // A reference whose definition id is null or erased is simply erased, with no
                    // further cleanup.
                    br.Erase(true);
                }
            }
            else
            {
                dbObj.Erase(true);
            }
        }

        //删除RasterImage
        public static void EraseRasterImage(Database db, DwgTransaction trans, RasterImage rasterImg)
        {
            if (rasterImg.IsErased)
            {
                return;
            }
            // The path is read before the erase, because it is needed afterwards to find the
            // matching definitions.
            string sourcePath = rasterImg.Path;
            rasterImg.Erase(true);

            DBDictionary rasterImageDef = GetRasterImageDefs(db, trans);

            if (rasterImageDef != null)
            {
                try
                {
                    string ssym = "Xref";
                    List<RasterImageDef> rasters = new List<RasterImageDef>();
                    List<DBDictionaryEntry> entrys = new List<DBDictionaryEntry>();

                    // Definitions are collected first, then erased and removed from the dictionary
                    // after the loop, so the dictionary is never changed while it is being
                    // enumerated.
                    foreach (DBDictionaryEntry pEntry in rasterImageDef)
                    {
                        RasterImageDef pRasterDef = trans.GetObject(pEntry.Value, OpenMode.ForWrite) as RasterImageDef;
                        if (pRasterDef == null || pRasterDef.IsErased)
                        {
                            continue;
                        }

                        // Besides definitions whose SourceFileName matches this image's path
                        // (ignoring case), any definition whose source file does not exist and
                        // whose name contains "Xref" is removed too. A matching definition that
                        // other images still use is kept; the "Xref" ones are removed even then.
                        bool pLocked;
                        if (string.Equals(pRasterDef.SourceFileName, sourcePath, StringComparison.OrdinalIgnoreCase) &&
                            pRasterDef.GetEntityCount(out pLocked) > 0)
                        {
                            continue;
                        }
                        // Example with sourcePath "D:\img\a.png": a definition "D:\IMG\A.PNG" that
                        // no image uses is removed, the same name still used by two images is
                        // kept, and a missing "D:\Xref\b.png" is removed either way; the "Xref"
                        // test is case-sensitive.
                        if (!(string.Equals(pRasterDef.SourceFileName, sourcePath, StringComparison.OrdinalIgnoreCase) ||
                            (!File.Exists(pRasterDef.SourceFileName) && pRasterDef.SourceFileName.Contains(ssym))))
                        {
                            continue;
                        }
                        rasters.Add(pRasterDef);
                        entrys.Add(pEntry);

                    }

                    foreach (RasterImageDef rd in rasters)
                    {
                        if (!rd.IsErased)
                        {
                            rd.Erase(true);
                        }
                    }

                    // Entries are removed by key only after their definitions have been erased.
                    foreach (DBDictionaryEntry etr in entrys)
                    {
                        rasterImageDef.Remove(etr.Key);
                    }
                }
                catch (System.Exception ea)
                { Log.Write(ea); }
            }
        }

        /// <summary>
        /// 删除指定图形中指定名称的图层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static bool DeleteLayer(Database db, DwgTransaction trans, string layerName)
        {
            // Erases every entity on layerName, purges that layer record, then erases the layer
            // table record itself; returns true when any entity or layer record was erased.
            object globalLocker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(globalLocker);
            try
            {
                bool deleted = false;
                try
                {
                    // Layer "0" is refused at once, by an exact, case-sensitive comparison,
                    // because AutoCAD does not allow that layer to be deleted.
                    if (layerName == "0")
                    {
                        return false;
                    }
                    // When ExitLayer returns false, nothing is changed and false is returned.
                    bool success = ExitLayer(db, trans, layerName);
                    if (!success)
                    {
                        return false;
                    }
                    //先将当前图层都变成0，否则无法删除
                    CheckAndSetCurrentLayer(db, trans, layerName);


                    bool isTangent = CadUtility.CheckIsInTangent();

                    List<ObjectId> delEntityIds = new List<ObjectId>();
                    // The traversal gets a null file path, and each reported object is cast to
                    // Entity to read its layer.
                    GetEntityRecords(null, db, trans, OpenMode.ForRead, false, (d, s, t, p, f, e) =>
                    {
                        if (e.Cancel)
                        {
                            return;
                        }
                        var curLayerName = CadUtility.GetLayerName(((Entity)p).Layer);
                        // The name returned by CadUtility.GetLayerName is compared with layerName
                        // ignoring case, so entities on "WALLS" are collected when "Walls" is
                        // requested.
                        if (!string.Equals(curLayerName, layerName, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                        delEntityIds.Add(p.Id);
                    });

                    foreach (ObjectId pId in delEntityIds)
                    {
                        DBObject dbObj = trans.GetObject(pId, OpenMode.ForWrite, false);
                        if (dbObj != null)
                        {
                            try
                            {
                                EraseEntity(db, trans, dbObj, isTangent);
                                deleted = true;
                            }
                            catch (System.Exception ea)
                            { Log.Write(ea); }
                        }
                    }

                    // The purge runs only when some entity was erased, and only on the requested
                    // layer; the other layers of the drawing are left alone.
                    if (deleted)
                    {
                        // The purge gets this transaction, so it creates no transaction of its own
                        // and commits with the caller.
                        LayerTable purgeTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                        if (purgeTable.Has(layerName))
                        {
                            PurgeDwgData(db, new ObjectIdCollection(new ObjectId[] { purgeTable[layerName] }), trans);
                        }
                    }

                    //删除 图层
                    LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                    // Every layer record is opened ForWrite and erased when its name matches
                    // ignoring case; this also sets deleted, so an empty layer still counts as
                    // deleted.
                    foreach (ObjectId pId in layerTable)
                    {
                        LayerTableRecord layer = (LayerTableRecord)trans.GetObject(pId, OpenMode.ForWrite);
                        if (layer.Name.Equals(layerName, StringComparison.OrdinalIgnoreCase))
                        {
                            layer.Erase(true);
                            deleted = true;
                        }
                    }
                }
                catch (System.Exception ea)
                { Log.Write(ea); }
                // Exceptions are logged, and the result reflects whatever had been erased before
                // the failure.
                return deleted;
            }
            finally
            {
                Monitor.Exit(globalLocker);
            }
        }
        #endregion
    }
}
