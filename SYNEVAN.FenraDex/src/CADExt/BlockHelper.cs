/*
 * Static helpers over the AutoCAD database API for block definitions and block references:
 * creating, finding, listing, inserting, importing, mirroring, shrinking and renaming them,
 * attaching external references, exporting a block's area to a new drawing with xref clipping,
 * purging unused definitions and checking block drawings. Many methods that touch a database first
 * lock the object returned by DwgLocker.GetGlobalLocker for that drawing. The file-path overloads
 * resolve a Database through DwgHelper.GetDatabase, open a DwgLocker and a DwgTransaction,
 * delegate to a Database-and-transaction overload, commit in finally, and dispose the database
 * only when GetDatabase flagged it as outer. Listing methods return DataTables whose columns each
 * method defines itself, and callers read those columns by name, so a renamed column breaks its
 * readers. Insert paths create the reference, append it to the current tab's space from
 * GetCurrModelSpaceBlock, then register it with the transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// Holds no mutable state: its only fields are two constants, so anything shared between calls
    /// lives in DwgLocker's lock objects and in the databases and transactions passed in.
    /// </summary>
    public static class BlockHelper
    {
        /// <summary>
        /// 过滤器扩展字典名
        /// </summary>
        private const string FILTER_LAYER = "ACAD_FILTER";
        /// <summary>
        /// 空间过滤器名
        /// </summary>
        private const string SPATIAL_LAYER = "SPATIAL";

        /// <summary>
        /// 创建块定义并返回块定义ObjectId
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static ObjectId CreateBlock(Database db, DwgTransaction trans, string blockName, List<Entity> ents)
        {
            // C# lock is reentrant for the same thread, so helpers called from inside this block
            // that lock the same object for db do not block themselves.
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // The table is opened through ObjectId.GetObject, which works through the
                // database's top transaction, so a transaction must already be active on db; trans
                // is only used to register the new record.
                BlockTable blockTable = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
                //创建块定义
                if (!blockTable.Has(blockName))
                {
                    // When a definition with this name already exists, nothing in ents is appended
                    // anywhere and the existing definition's id is returned, so those entities
                    // stay outside the database.
                    BlockTableRecord btr = new BlockTableRecord();
                    btr.Name = blockName;
                    // Entities are appended while the record is not yet in the database; they
                    // become database-resident together with it when it is added to the block
                    // table.
                    ents.ForEach(ent => btr.AppendEntity(ent));

                    // The table was opened for read, so it is upgraded for the single Add and
                    // downgraded right after.
                    blockTable.UpgradeOpen();
                    blockTable.Add(btr);

                    // Registering the new record with the transaction makes the commit close it; a
                    // record added without this would stay open.
                    trans.AddNewlyCreatedDBObject(btr, true); //添加到trans

                    blockTable.DowngradeOpen();
                }
                // The name indexer returns either the record just added or the one that already
                // existed.
                ObjectId btrId = blockTable[blockName];
                return btrId;
            }
        }

        public static void SetBlockReferenceLayer(Database db, DwgTransaction trans, ObjectId blkrefid, string layerName, bool setInnerEntity)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // The as cast leaves bref null for ids that are not block references, and then the
                // method changes nothing.
                BlockReference bref = trans.GetObject(blkrefid, OpenMode.ForWrite) as BlockReference;
                if (bref != null)
                {
                    // The layer is only assigned when it differs ignoring case, so a reference
                    // already on "a" for layerName "A" is not modified.
                    if (!string.Equals(bref.Layer, layerName, StringComparison.OrdinalIgnoreCase))
                    {
                        bref.Layer = layerName;
                    }
                    if (setInnerEntity)
                    {
                        // With setInnerEntity the block definition itself is edited, so every
                        // other reference to the same definition shows the changed layers too.
                        BlockTableRecord btr = trans.GetObject(bref.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;
                        foreach (ObjectId innerObjId in btr)
                        {
                            // Records in the definition that are not entities are skipped by the
                            // null check.
                            Entity innerEnt = trans.GetObject(innerObjId, OpenMode.ForWrite) as Entity;
                            if (innerEnt == null) continue;

                            // Entities whose layer already starts with layerName, ignoring case,
                            // keep it: with layerName "A", an entity on "A-TEXT" is left alone
                            // while one on "B" is moved to "A".
                            if (!string.IsNullOrEmpty(innerEnt.Layer) && innerEnt.Layer.StartsWith(layerName, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            innerEnt.Layer = layerName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置图块尺寸(逐步缩小图块直至宽度或高度不超过最大值)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="blockObjId"></param>
        public static void SetBlockReferenceAutoSize(Database db, DwgTransaction trans, long blockObjId, double max_width, double max_height)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // blockObjId goes to GetBlockReference2, which converts it with
                // DwgHelper.GetObjectId(long) rather than reading it as a handle; a missing
                // reference ends the method quietly.
                BlockReference bref = GetBlockReference2(db, trans, blockObjId, OpenMode.ForWrite);
                if (bref == null)
                {
                    return;
                }
                // The starting X scale is kept in offsetFactor; it sets both the step size and the
                // number of passes, so a reference starting at a larger scale shrinks in
                // proportionally larger steps.
                double offsetFactor = bref.ScaleFactors.X;

                // Rotation is compared with the 90° and 270° values as 18-decimal strings; only
                // those exact angles count as vertical, and then height is checked against
                // max_height, otherwise width against max_width.
                bool isVertical = (bref.Rotation.ToString("0.000000000000000000") == DwgHelper.GetRotatePI(90).ToString("0.000000000000000000")
                           || bref.Rotation.ToString("0.000000000000000000") == DwgHelper.GetRotatePI(270).ToString("0.000000000000000000"));

                // Worked example: a starting X scale of 2 allows at most 100 passes of 0.022 each;
                // after 90 passes the scale is 0.02, and the next step would give -0.002, so the
                // positive check stops the loop there even if the block is still too big.
                for (int i = 0; i < 50 * offsetFactor; i++)
                {
                    bool check = false;
                    // Extents are recomputed on every pass because the scale set in the previous
                    // pass changes them.
                    Extents3d exts = DwgHelper.GetExtents3d(bref);
                    if (isVertical)
                    {
                        check = Math.Abs(exts.MaxPoint.Y - exts.MinPoint.Y) > max_height;
                    }
                    else
                    {
                        check = Math.Abs(exts.MaxPoint.X - exts.MinPoint.X) > max_width;
                    }

                    // Only uniform scaling is applied: X, Y and Z all take the reduced X factor,
                    // so a reference with unequal factors becomes uniform on its first step.
                    double scaleFactor = bref.ScaleFactors.X - 0.011 * offsetFactor;// 图块一次缩放比例（缩放量越小，越精确）0.011
                    if (check && scaleFactor > 0)
                    {
                        bref.ScaleFactors = new Scale3d(scaleFactor, scaleFactor, scaleFactor);
                    }
                    else
                    {
                        // The loop ends at the first pass where the block fits or where the next
                        // factor would not be positive.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 根据块句柄获取块信息
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="handles"></param>
        /// <returns></returns>
        public static DataTable GetBlockByHandle(string dwgFilePath, List<long> handles)
        {
            // Result columns: ObjectId holds the OldId number and Handle the handle value, both as
            // long, so callers can keep them without holding AutoCAD objects.
            DataTable dt = new DataTable();
            dt.Columns.Add("BlockName", typeof(string)); //块名
            dt.Columns.Add("ObjectId", typeof(long));    //块ObjId
            dt.Columns.Add("Handle", typeof(long));      //块句柄
            // The point columns hold double arrays: Insertpoint is the Position array built by
            // GetBlockReferenceEntity, and MinPoint and MaxPoint are filled by
            // DwgHelper.GetExtents3d.
            dt.Columns.Add("Insertpoint", typeof(double[])); //块插入点
            dt.Columns.Add("MinPoint", typeof(double[]));
            dt.Columns.Add("MaxPoint", typeof(double[]));

            // The database and its transaction stay open while the references are read.
            bool is_outer_db = false;
            Database db = null;
            try
            {
                // The file locker is created before GetDatabase and passed into the transaction,
                // so both the open and the read run under it.
                using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out is_outer_db, false);
                    if (db == null)
                    {
                        // A drawing that cannot be opened yields the empty table with its columns
                        // already defined, never null.
                        return dt;
                    }

                    using (DwgTransaction trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // The handle-list overload reads only the given handles; the new
                            // polyline list receives any closed polylines among them and is
                            // discarded, and is_ez_block false keeps every block name.
                            DataTable dt2 = GetBlockReference(dwgFilePath, db, trans, handles, new List<Polyline>(), false);
                            foreach (DataRow row in dt2.Rows)
                            {
                                // The BlockReference object in the row is still open under trans,
                                // which is why the whole loop runs before the commit.
                                BlockReference br = row["BlockReference"] as BlockReference;

                                DataRow dr = dt.NewRow();
                                dr["BlockName"] = GetBlockName(br);
                                dr["ObjectId"] = br.ObjectId.OldId;
                                dr["Handle"] = br.Handle.Value;
                                dr["Insertpoint"] = row["Position"];

                                //尺寸
                                object minPoint = null;
                                object maxPoint = null;
                                // GetExtents3d fills the two out objects that go into the MinPoint
                                // and MaxPoint array columns.
                                DwgHelper.GetExtents3d(br, out minPoint, out maxPoint);

                                dr["MinPoint"] = minPoint;
                                dr["MaxPoint"] = maxPoint;

                                dt.Rows.Add(dr);
                            }
                        }
                        finally
                        {
                            // Commit sits in finally, so the transaction is committed even when a
                            // row fails to build.
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                // Only a database flagged as outer by GetDatabase is disposed here; any other
                // database stays open.
                if (is_outer_db && db != null)
                {
                    db.Dispose();
                }
            }

            return dt;
        }

        /// <summary>
        /// 根据图块的 句柄获取、图块的外部得包盒
        /// </summary>
        /// <param name="dwgFilePath">自动打开dwg文件</param>
        /// <param name="handle">图块句柄</param>
        /// <returns></returns>
        public static Extents3d GetBlockExtents(string dwgFilePath, long handle)
        {
            // Same open, read and commit pattern as GetBlockByHandle, returning the bounding box
            // of the reference with the given handle.
            bool is_outer_db = false;
            Database db = null;
            try
            {
                using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out is_outer_db, false);
                    if (db == null)
                    {
                        // An unopenable drawing gives a default Extents3d instead of throwing.
                        return new Extents3d();
                    }

                    using (DwgTransaction trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            BlockReference bref = GetBlockReference(db, trans, handle);
                            return DwgHelper.GetExtents3d(bref);
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                if (is_outer_db && db != null)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// 块表: 获取要插入的块定义ObjectId
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static ObjectId GetBlockForInsert(Database db, DwgTransaction trans, string blockName)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                ObjectId blockId = ObjectId.Null;
                // Blocks are found by scanning the table, not by the name indexer.
                BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                // Names are compared ignoring case; the first match wins, and ObjectId.Null is
                // returned when no record has the name.
                foreach (ObjectId btrId in blockTable)
                {
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForRead);
                    if (string.Equals(btr.Name, blockName, StringComparison.OrdinalIgnoreCase))
                    {
                        blockId = btr.ObjectId;
                        break;
                    }
                }
                return blockId;
            }
        }

        /// <summary>
        /// 获取当前dws的 BlockTableRecord
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="op"></param>
        /// <returns></returns>
        public static BlockTableRecord GetCurrModelSpaceBlock(DwgTransaction tr, Database db, OpenMode op)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // The current tab's name (CTAB) is compared against the layout names; with no
                // match, null is returned.
                string spacename = Application.GetSystemVariable("CTAB").ToString();
                // The layout dictionary, the matching Layout and its record are all opened with
                // op, so a write request opens the dictionary for write as well.
                DBDictionary layoutDict = (DBDictionary)tr.GetObject(db.LayoutDictionaryId, op);
                BlockTableRecord btr = null;
                foreach (DBDictionaryEntry dictEntry in layoutDict)
                {
                    if (dictEntry.Key.Equals(spacename, StringComparison.OrdinalIgnoreCase))
                    {
                        Layout layout = (Layout)tr.GetObject(dictEntry.Value, op);
                        // Layout.BlockTableRecordId is the space that tab draws: model space for
                        // the Model tab, the paper space record for a layout tab. Insert methods
                        // append here, so references land in whichever tab is current.
                        btr = (BlockTableRecord)tr.GetObject(layout.BlockTableRecordId, op);
                        break;
                    }
                }
                return btr;
            }
        }

        /// <summary>
        /// 获取BlockReference Name
        /// </summary>
        /// <param name="bref"></param>
        /// <returns></returns>
        public static string GetBlockName(BlockReference bref)
        {
            // Empty string rather than an exception is the result for a null, unsaved, erased or
            // disposed reference, and for one whose definition id is null or erased; only after
            // all checks is bref.Name read.
            string s_blockName = string.Empty;
            if (bref == null)
            {
                return s_blockName;
            }
            if (bref.Id.IsNull || bref.IsErased || bref.IsDisposed)
            {
                return s_blockName;
            }
            if (bref.BlockTableRecord.IsNull || bref.BlockTableRecord.IsErased)
            {
                return s_blockName;
            }
            s_blockName = bref.Name;
            return s_blockName;
        }

        /// <summary>
        /// 获取BlockReference Name
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        public static string GetBlockName(Entity dbEntity)
        {
            // Block references go through the guarded overload; any other entity reports
            // Entity.BlockName, the name of the block record that owns it, such as the model space
            // record.
            if (dbEntity is BlockReference)
            {
                BlockReference bref = dbEntity as BlockReference;
                return GetBlockName(bref);
            }

            string s_blockName = string.Empty;
            if (dbEntity == null) return s_blockName;

            //不是块参照
            s_blockName = dbEntity.BlockName;
            return s_blockName;
        }

        public static List<string> GetBlockNames(string dwfFileName)
        {
            List<string> pvv_ret = new List<string>();
            // A null, empty or missing path gives an empty list without opening any drawing.
            if (!string.IsNullOrEmpty(dwfFileName) && File.Exists(dwfFileName))
            {
                // Names come from GetBlockTableRecords, so erased, anonymous and layout records
                // are already left out.
                DataTable dt = GetBlockTableRecords(dwfFileName);
                foreach (DataRow dr in dt.Rows)
                {
                    pvv_ret.Add(dr["BlockName"].ToString());
                }
            }
            return pvv_ret;
        }

        /// <summary>
        /// 获取数据库中的块名
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static List<string> GetBlockNames(Database db, DwgTransaction trans)
        {
            List<string> pvv_ret = new List<string>();
            // Same filtering as the file-path version, but on a database and transaction the
            // caller already has open.
            DataTable dt = GetBlockTableRecords(db, trans);
            foreach (DataRow dr in dt.Rows)
            {
                pvv_ret.Add(dr["BlockName"].ToString());
            }
            return pvv_ret;
        }

        /// <summary>
        /// 获取DWG图中BlockTableRecord
        /// </summary>
        /// <param name="dwgFileName"></param>
        /// <returns></returns>
        public static DataTable GetBlockTableRecords(string dwgFileName)
        {
            // The file-path lock is taken here and the database lock again inside the overload; if
            // both resolve to the same object, the reentrant lock lets the same thread pass.
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFileName);
            lock (dwg_locker)
            {
                bool is_outer_db = false;
                DataTable bTblRecord = null;

                Database db = null;
                try
                {
                    using (DwgLocker dwgLocker = new DwgLocker(dwgFileName))
                    {
                        db = DwgHelper.GetDatabase(dwgFileName, out is_outer_db, false);
                        // A null transaction tells the overload to create, commit and release its
                        // own.
                        bTblRecord = GetBlockTableRecords(db, null);
                    }
                }
                finally
                {
                    if (is_outer_db && db != null)
                    {
                        db.Dispose();
                    }
                }
                return bTblRecord;
            }
        }

        /// <summary>
        /// 获取数据库中的所有块记录
        /// </summary>
        /// <param name="db"></param>
        public static DataTable GetBlockTableRecords(Database db, DwgTransaction trans)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // isOuterTrans records whether this call built the transaction, so only a
                // self-made transaction is committed and its locker disposed in finally; a
                // caller's transaction is left open.
                bool isOuterTrans = false;
                DwgLocker dwgLocker = null;

                DataTable bTblRecord = new DataTable();

                //定义
                bTblRecord.Columns.Add("BlockName", typeof(string));
                // ObjectId, Handle and Origin hold AutoCAD structs here, unlike
                // GetBlockReference's table, which stores numbers.
                bTblRecord.Columns.Add("ObjectId", typeof(ObjectId));
                bTblRecord.Columns.Add("Handle", typeof(Handle));
                bTblRecord.Columns.Add("Origin", typeof(Point3d));
                bTblRecord.Columns.Add("IsXref", typeof(int));
                bTblRecord.Columns.Add("XrefType", typeof(int));

                List<string> filter_names = new List<string>() { "CUTTERSECTION" };

                try
                {
                    if (trans == null)
                    {
                        isOuterTrans = true;
                        dwgLocker = new DwgLocker(db.Filename);
                        trans = new DwgTransaction(db, dwgLocker);
                    }

                    BlockTable bTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    foreach (ObjectId btrId in bTbl)
                    {
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForRead, false);
                        // Erased, disposed, anonymous and layout records are skipped, so model and
                        // paper space records never appear and only named definitions, including
                        // xrefs, are listed.
                        if (!btr.IsErased && !btr.IsDisposed && !btr.IsAnonymous && !btr.IsLayout
                            && !filter_names.Contains(btr.Name.ToLower()))
                        {
                            DataRow dRow = bTblRecord.NewRow();
                            dRow["BlockName"] = btr.Name;
                            dRow["ObjectId"] = btr.ObjectId;
                            dRow["Handle"] = btr.Handle;
                            dRow["Origin"] = btr.Origin;
                            // IsXref folds the status to 0 for a plain block and 1 for any xref
                            // state, while XrefType keeps the raw XrefStatus value as an int.
                            dRow["IsXref"] = btr.XrefStatus == XrefStatus.NotAnXref ? 0 : 1;
                            dRow["XrefType"] = (int)btr.XrefStatus;

                            bTblRecord.Rows.Add(dRow);
                        }
                    }
                }
                finally
                {
                    // Commit and locker disposal run in finally, so an exception while reading
                    // still releases what this call created.
                    if (trans != null && isOuterTrans)
                    {
                        trans.Commit();
                    }

                    if (dwgLocker != null)
                    {
                        dwgLocker.Dispose();
                    }
                }
                return bTblRecord;
            }
        }

        /// <summary>
        /// 获取图层中的所有图块
        /// </summary>
        public static DataTable GetBlockReferences(string dwgFilePath)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                bool is_outer_db = false;
                DataTable blockRefs = null;
                // No DwgLocker is created here, and the overload gets a null transaction that it
                // passes straight to DwgHelper.GetEntityRecords.
                Database db = DwgHelper.GetDatabase(dwgFilePath, out is_outer_db, false);

                try
                {
                    blockRefs = GetBlockReferences(db, null);
                }
                finally
                {
                    // The database is disposed only when GetDatabase flagged it as outer, after
                    // the table is built.
                    if (is_outer_db && db != null)
                    {
                        db.Dispose();
                    }
                }
                return blockRefs;
            }
        }
        public static DataTable GetBlockReferences(Database db, DwgTransaction trans)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // Column names and types differ from the other listing tables: the name column is
                // Name, ObjectId and Handle hold AutoCAD structs, and Extents3d is stored whole.
                DataTable dtBlockRefs = new DataTable();
                dtBlockRefs.Columns.Add("Name", typeof(string));
                dtBlockRefs.Columns.Add("ObjectId", typeof(ObjectId));
                dtBlockRefs.Columns.Add("Handle", typeof(Handle));
                dtBlockRefs.Columns.Add("Rotation", typeof(double));
                dtBlockRefs.Columns.Add("ScaleX", typeof(double));
                dtBlockRefs.Columns.Add("Position", typeof(Point3d));
                dtBlockRefs.Columns.Add("Extents3d", typeof(Extents3d));
                dtBlockRefs.Columns.Add("Layer", typeof(string));

                // Of the six lambda arguments only the object is used; anything that is not a
                // live, non-erased block reference adds no row.
                DwgHelper.GetEntityRecords(null, db, trans, OpenMode.ForRead, true,
                    (t, bt, br, dbObj, spn, e) =>
                    {
                        if (dbObj is BlockReference && !dbObj.IsErased && !dbObj.IsDisposed)
                        {
                            BlockReference bref = dbObj as BlockReference;

                            DataRow dr = dtBlockRefs.NewRow();
                            dr["Name"] = bref.Name;
                            dr["ObjectId"] = bref.ObjectId;
                            dr["Handle"] = bref.Handle;
                            dr["Position"] = bref.Position;
                            dr["ScaleX"] = bref.ScaleFactors.X;
                            dr["Rotation"] = bref.Rotation;
                            dr["Layer"] = bref.Layer;
                            // Extents are computed for each reference as its row is built, so
                            // every listed reference costs one bounding-box calculation.
                            dr["Extents3d"] = DwgHelper.GetExtents3d(bref);

                            dtBlockRefs.Rows.Add(dr);
                        }
                    });

                return dtBlockRefs;
            }
        }

        /// <summary>
        /// 图块镜像
        /// </summary>
        /// <param name="bref"></param>
        /// <param name="position"></param>
        public static void ReverseBlock(BlockReference bref, Point3d position)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(bref);
            lock (dwg_locker)
            {

                Extents3d b = DwgHelper.GetExtents3d(bref);
                // The mirror axis is a vertical line through position; dblY, the block's height,
                // only sets how far apart its two defining points are.
                double dblY = Math.Abs(b.MaxPoint.Y - b.MinPoint.Y);
                Point3d pMirror1 = new Point3d(position.X, position.Y, position.Z);
                Point3d pMirror2 = new Point3d(position.X, position.Y + dblY, position.Z);
                Line3d line = new Line3d(pMirror1, pMirror2);
                // Mirroring flips the reference in place across that line: with position (10,5,0),
                // a point at x = 14 moves to x = 6, and a point on x = 10 stays put.
                bref.TransformBy(Matrix3d.Mirroring(line));
            }
        }

        /// <summary>
        /// 插入块
        /// </summary>
        public static BlockReference InsertBlock(string dwgFilePath, string blockFile, Point3d position, string blockName, bool reverse)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                // CadUtility.Cancel and CadUtility.Close(blockFile) run before blockFile is read
                // as a side database.
                CadUtility.Cancel();
                CadUtility.Close(blockFile);
                Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);

                // The side database is created empty and without a document, read from blockFile,
                // and disposed when the using block ends.
                using (Database wblockDb = new Database(false, true))
                {
                    wblockDb.ReadDwgFile(blockFile, FileShare.ReadWrite, true, null);
                    // CloseInput(true) loads the whole file into memory so the side database no
                    // longer needs it open.
                    wblockDb.CloseInput(true);

                    using (DwgLocker dwgLocker = new DwgLocker(arxDoc))
                    {
                        using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                        {
                            try
                            {
                                // Without a name the definition gets a fresh GUID string, so
                                // inserting the same file twice creates two separate definitions.
                                if (string.IsNullOrEmpty(blockName))
                                {
                                    blockName = Guid.NewGuid().ToString();
                                }

                                // Database.Insert copies the entire side database into the target
                                // as one block definition under blockName and returns its id.
                                ObjectId btrId = arxDoc.Database.Insert(blockName, wblockDb, false);
                                // The reference is built at the origin and then moved to position,
                                // so ReverseBlock mirrors it through its own insertion point and
                                // it stays where it was placed.
                                BlockReference bRef = new BlockReference(Point3d.Origin, btrId);

                                //设置位置
                                BlockTableRecord blockTbRecord = GetCurrModelSpaceBlock(trans, arxDoc.Database, OpenMode.ForWrite);
                                bRef.Position = position;
                                // The reference is appended to its owner before it is registered
                                // with the transaction, the order AutoCAD needs for a new entity.
                                blockTbRecord.AppendEntity(bRef);
                                if (reverse)
                                {
                                    ReverseBlock(bRef, position);
                                }
                                trans.AddNewlyCreatedDBObject(bRef, true);

                                return bRef;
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

        /// <summary>
        /// 插入块
        /// </summary>
        public static BlockReference InsertBlock(string dwgFilePath, string blockFile, string blockName, bool reverse)
        {
            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc != null)
            {
                // The user picks the insertion point; a cancelled or otherwise non-OK prompt
                // returns null without reading blockFile.
                PromptPointOptions prPtOp = new PromptPointOptions("\n指定插入点: ");
                PromptPointResult prPtRes = arxDoc.Editor.GetPoint(prPtOp);
                if (prPtRes.Status == PromptStatus.OK)
                {
                    return InsertBlock(dwgFilePath, blockFile, prPtRes.Value, blockName, reverse);
                }
            }
            return null;
        }

        /// <summary>
        /// 在dwg文件中 查找 符合条件的图块(通过 GetEntityRecords 读取符合障碍物条件的块 龙门架)
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="is_ez_block"></param>
        /// <returns></returns>
        public static DataTable GetBlockReference(string dwgFilePath, bool is_ez_block)
        {
            List<Polyline> closedlines = new List<Polyline>();
            // A null handle list makes the full overload scan every record; the new polyline list
            // only soaks up closed polylines and is thrown away.
            return GetBlockReference(dwgFilePath, null, closedlines, is_ez_block);
        }

        public static DataTable GetBlockReference(string dwgFilePath, List<Polyline> closedlines, bool is_ez_block)
        {
            // Same scan, but closed polylines found in the drawing are handed back to the caller
            // through closedlines.
            return GetBlockReference(dwgFilePath, null, closedlines, is_ez_block);
        }

        public static double GetBlockScale(long handle)
        {
            // Works on the working database rather than a path, and returns 1.0 when the handle
            // does not resolve to a block reference.
            Database db = HostApplicationServices.WorkingDatabase;
            using (DwgLocker dwgLocker = new DwgLocker(db.Filename))
            {
                using (DwgTransaction trans = new DwgTransaction(db, dwgLocker))
                {
                    try
                    {
                        BlockReference bref = GetBlockReference(db, trans, handle);
                        if (bref == null)
                        {
                            return 1.0;
                        }
                        return bref.ScaleFactors.X;
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// 根据句柄获取图块
        /// </summary>
        /// <param name="db">dwg数据库</param>
        /// <param name="trans"></param>
        /// <param name="handle">句柄</param>
        /// <returns></returns>
        public static BlockReference GetBlockReference(Database db, DwgTransaction trans, long handle)
        {
            // Opens the reference read-only.
            return GetBlockReference(db, trans, handle, OpenMode.ForRead);
        }
        public static BlockReference GetBlockReference(Database db, DwgTransaction trans, long handle, OpenMode openMode)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // createIfNotFound is false, so no id is created for a handle the database does
                // not have.
                ObjectId objId = db.GetObjectId(false, new Handle(handle), 0);
                // The as cast gives null when the handle names some other kind of object.
                BlockReference bref = trans.GetObject(objId, openMode) as BlockReference;
                return bref;
            }
        }
        public static BlockReference GetBlockReference2(Database db, DwgTransaction trans, long objectid, OpenMode openMode)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // The long is converted through DwgHelper.GetObjectId(long) instead of
                // Database.GetObjectId with a Handle, so this overload takes the id number, not
                // the handle.
                ObjectId objId = DwgHelper.GetObjectId(objectid);
                BlockReference bref = trans.GetObject(objId, openMode) as BlockReference;
                return bref;
            }
        }

        /// <summary>
        /// 根据句柄获取BlockReference
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static BlockReference GetBlockReference(string dwgFilePath, long handle)
        {
            // Same open, read and commit pattern as GetBlockExtents; null comes back when the
            // drawing cannot be opened.
            bool is_outer_db = false;
            Database db = null;
            try
            {
                using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out is_outer_db, false);
                    if (db == null)
                    {
                        return null;
                    }
                    using (DwgTransaction trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            return GetBlockReference(db, trans, handle);
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                if (is_outer_db && db != null)
                {
                    db.Dispose();
                }
            }
        }
        
        public static DataTable GetBlockReference(string dwgFilePath, List<long> blockHandles, bool is_ez_block)
        {
            List<Polyline> closedlines = new List<Polyline>();
            // A fresh polyline list is passed, so closed polylines among the handles are collected
            // and dropped.
            return GetBlockReference(dwgFilePath, blockHandles, closedlines, is_ez_block);
        }
        public static DataTable GetBlockReference(string dwgFilePath, List<long> blockHandles, List<Polyline> closedlines, bool is_ez_block)
        {
            bool isOuterDb = false;
            // The database is opened before any lock is taken here; if it cannot be opened, null
            // is returned, not an empty table.
            Database db = DwgHelper.GetDatabase(dwgFilePath, out isOuterDb, false);
            try
            {
                if (db == null)
                {
                    return null;
                }
                // A null transaction lets the full overload build and commit its own when it reads
                // by handle.
                return GetBlockReference(dwgFilePath, db, null, blockHandles, closedlines, is_ez_block);
            }
            finally
            {
                if (isOuterDb && db != null)
                {
                    db.Dispose();
                }
            }
        }

        public static BlockReference GetBlockReference(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, string blockName)
        {
            // Matches by name on any layer.
            return GetBlockReference(dwgFilePath, db, trans, openMode, blockName, null);
        }
        public static BlockReference GetBlockReference(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, string blockName, string layerName)
        {
            BlockReference result = null;

            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                // The first reference whose name equals blockName ignoring case, and whose layer
                // matches layerName when one is given, is kept; setting args.Cancel then ends the
                // scan.
                DwgHelper.GetEntityRecords(dwgFilePath, db, trans, openMode, false,
                    (t, bt, br, dbObj, spn, args) =>
                    {
                        try
                        {
                            if (dbObj is BlockReference)
                            {
                                BlockReference bref = dbObj as BlockReference;
                                // blockName must not be null, since Equals is called on it for
                                // every reference.
                                if (blockName.Equals(BlockHelper.GetBlockName(bref), StringComparison.OrdinalIgnoreCase))
                                {
                                    // A name match on another layer only returns from the lambda,
                                    // so the scan continues with the next object.
                                    if (!string.IsNullOrEmpty(layerName) && !string.Equals(layerName, bref.Layer, StringComparison.OrdinalIgnoreCase))
                                    {
                                        return;
                                    }

                                    result = bref;
                                    args.Cancel = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged per object and swallowed, so one bad object
                            // does not end the scan.
                            Log.Write(ex);
                        }
                    });
                return result;
            }
        }

        /// <summary>
        /// 获取图层中的所有图块
        /// </summary>
        public static List<BlockReference> GetBlockReferences(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode)
        {
            // A null substring lists every live reference whose definition exists.
            return GetBlockReferences(dwgFilePath, db, trans, openMode, null);
        }

        /// <summary>
        /// 获取名称部分相同的块
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="openMode"></param>
        /// <param name="blockName_subStr"></param>
        /// <returns></returns>
        public static List<BlockReference> GetBlockReferences(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, string blockName_subStr)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                List<BlockReference> blockRefs = new List<BlockReference>();
                DwgHelper.GetEntityRecords(dwgFilePath, db, trans, openMode, false,
                    (t, bt, br, dbObj, spn, args) =>
                    {
                        // Erased or disposed objects are dropped before the type test.
                        if (dbObj.IsErased || dbObj.IsDisposed) return;
                        try
                        {
                            if (dbObj is BlockReference)
                            {
                                bool add = true;
                                BlockReference bref = dbObj as BlockReference;
                                // References whose definition id is null or erased are never
                                // listed, even when no name filter is given.
                                if (!bref.BlockTableRecord.IsNull && !bref.BlockTableRecord.IsErased)
                                {
                                    if (!string.IsNullOrEmpty(blockName_subStr))
                                    {
                                        string blockName = BlockHelper.GetBlockName(bref);
                                        // The filter is a case-insensitive substring match: with
                                        // blockName_subStr "door", a block named "DOOR_01" is kept
                                        // and "WIN_01" is not.
                                        if (!blockName.ToLower().Contains(blockName_subStr.ToLower()))
                                        {
                                            add = false;
                                        }
                                    }
                                    if (add)
                                    {
                                        blockRefs.Add(bref);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    });
                return blockRefs;
            }
        }

        /// <summary>
        /// 获取块
        /// </summary>
        /// <param name="block_list">块信息表</param>
        /// <param name="dbObj">实体</param>
        /// <param name="closedlines">封闭线框 用于解析障碍物</param>
        /// <param name="is_ez_block">是否障碍物</param>
        /// <param name="layoutName">布局名</param>
        private static void GetBlockReferenceEntity(DataTable block_list, DBObject dbObj, List<Polyline> closedlines, bool is_ez_block, string layoutName)
        {
            // Objects whose id fails DwgHelper.CheckObjectId add nothing to either output.
            if (!DwgHelper.CheckObjectId(dbObj.Id))
            {
                return;
            }

            try
            {
                if (dbObj is BlockReference)
                {
                    BlockReference br = dbObj as BlockReference;
                    if (!br.BlockTableRecord.IsErased && !br.BlockTableRecord.IsNull)
                    {
                        string name = GetBlockName(br);

                        // With is_ez_block, only names found upper-cased as keys of
                        // CadUtility.AllBlockList are kept; without it every reference with a live
                        // definition is listed.
                        if (is_ez_block && !CadUtility.AllBlockList.ContainsKey(name.ToUpper()))
                        {
                            return;
                        }

                        DataRow dr = block_list.NewRow();
                        dr["BlockReference"] = br;
                        dr["Name"] = name;
                        dr["LayoutName"] = layoutName;

                        // Scale and position are stored as double arrays, Handle as its numeric
                        // value and ObjectId as the number from DwgHelper.GetObjectId, matching
                        // the long and array columns defined by the caller.
                        dr["ScaleFactors"] = br.ScaleFactors.ToArray();
                        dr["Position"] = br.Position.ToArray();
                        dr["Handle"] = br.Handle.Value;
                        dr["ObjectId"] = DwgHelper.GetObjectId(br);
                        // Visibility is stored as 1 or 0 to fit the int column.
                        dr["Visible"] = br.Visible ? 1 : 0;
                        dr["Rotation"] = br.Rotation;
                        block_list.Rows.Add(dr);
                    }
                }
                else if (closedlines != null && dbObj is Autodesk.AutoCAD.DatabaseServices.Polyline)
                {
                    Autodesk.AutoCAD.DatabaseServices.Polyline line = dbObj as Autodesk.AutoCAD.DatabaseServices.Polyline;
                    if (line.Closed)
                    {
                        closedlines.Add(line);
                    }
                }
            }
            catch (Exception ex) { Log.Write(ex); }
        }
        public static DataTable GetBlockReference(string dwgFilePath, Database db, DwgTransaction trans, List<long> blockHandles, List<Polyline> closedlines, bool is_ez_block)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                // A transaction is created here only in the handle-list branch when none was
                // passed; the scan branch hands trans, possibly null, to GetEntityRecords.
                bool isOuterTrans = false;
                DwgLocker dwgLocker = null;
                DataTable block_list = new DataTable();

                //定义
                block_list.Columns.Add("BlockReference", typeof(BlockReference));
                block_list.Columns.Add("Name", typeof(string));
                block_list.Columns.Add("LayoutName", typeof(string));
                // ObjectId and Handle are stored as long, and LayoutName records the space each
                // reference was found in.
                block_list.Columns.Add("ObjectId", typeof(long));
                block_list.Columns.Add("Handle", typeof(long));
                block_list.Columns.Add("ScaleFactors", typeof(double[]));
                block_list.Columns.Add("Position", typeof(double[]));
                block_list.Columns.Add("Visible", typeof(int));
                block_list.Columns.Add("Rotation", typeof(double));

                try
                {
                    if (blockHandles != null)
                    {
                        if (trans == null)
                        {
                            isOuterTrans = true;
                            dwgLocker = new DwgLocker(db.Filename);
                            trans = new DwgTransaction(db, dwgLocker);
                        }

                        List<ObjectId> objIds = new List<ObjectId>();
                        if (blockHandles != null)
                        {
                            foreach (long handle in blockHandles)
                            {
                                // Handles that fail to resolve or throw are skipped without a log,
                                // so the table can have fewer rows than handles; a handle listed
                                // twice gives two rows.
                                try
                                {
                                    ObjectId objId = DwgHelper.GetObjectId(db, handle, true);
                                    if (DwgHelper.CheckObjectId(objId))
                                    {
                                        objIds.Add(objId);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        if (objIds != null && objIds.Count > 0)
                        {
                            // Rows read by handle all get the single space name from
                            // DwgHelper.GetCurrentSpaceName.
                            string layoutName = DwgHelper.GetCurrentSpaceName();
                            foreach (ObjectId objId in objIds)
                            {
                                if (DwgHelper.CheckObjectId(objId))
                                {
                                    DBObject dbObj = trans.GetObject(objId, OpenMode.ForRead, false);
                                    GetBlockReferenceEntity(block_list, dbObj, closedlines, is_ez_block, layoutName);
                                }
                            }
                        }
                    }
                    else
                    {
                        DwgHelper.GetEntityRecords(dwgFilePath, db, trans, OpenMode.ForRead, false,
                            (t, bt, br, dbObj, spn, args) =>
                            {
                                // In the scan branch, the space name spn supplied by
                                // GetEntityRecords becomes each row's LayoutName.
                                GetBlockReferenceEntity(block_list, dbObj, closedlines, is_ez_block, spn);
                            });
                    }
                }
                finally
                {
                    // Only a transaction created in this call is committed here, and only its
                    // locker is disposed.
                    if (isOuterTrans && trans != null)
                    {
                        trans.Commit();
                    }
                    if (dwgLocker != null)
                    {
                        dwgLocker.Dispose();
                    }
                }
                return block_list;
            }
        }

        /// <summary>
        /// 图块插入点
        /// </summary>
        #region 图块插入点
        public static void InsertBlocks(string dwgFilePath, List<string> blockFiles, List<double[]> insertPoints, List<double[]> insertscales)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                bool is_outer = false;
                Database db = null;
                try
                {
                    using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
                    {
                        // GetDatabase is called with true here, where the read-only helpers pass
                        // false.
                        db = DwgHelper.GetDatabase(dwgFilePath, out is_outer, true);
                        using (DwgTransaction dwgTrans = new DwgTransaction(db, dwgLocker))
                        {
                            try
                            {
                                // The target space is resolved once, before the loop, from the
                                // current tab.
                                BlockTableRecord curSpace = GetCurrModelSpaceBlock(dwgTrans, db, OpenMode.ForWrite);
                                // blockFiles, insertPoints and insertscales are parallel lists
                                // read at the same index, so the last two need at least as many
                                // entries as blockFiles.
                                for (int i = 0; i < blockFiles.Count; i++)
                                {
                                    using (Database wblockDb = new Database(false, true))
                                    {
                                        // Each file is inserted under a new GUID name, so the same
                                        // file listed twice becomes two definitions.
                                        string blockName = Guid.NewGuid().ToString();
                                        wblockDb.ReadDwgFile(blockFiles[i], FileShare.ReadWrite, true, null);
                                        wblockDb.CloseInput(true);

                                        ObjectId btrId = db.Insert(blockName, wblockDb, false);
                                        BlockReference bRef = new BlockReference(Point3d.Origin, btrId);
                                        // Each point and scale array is passed whole to the
                                        // Point3d and Scale3d constructors, so each must hold x, y
                                        // and z values.
                                        bRef.Position = new Point3d(insertPoints[i]);
                                        bRef.ScaleFactors = new Scale3d(insertscales[i]);

                                        curSpace.AppendEntity(bRef);
                                        // The side database is disposed at the end of each pass,
                                        // after Insert has copied its contents into db.
                                        dwgTrans.AddNewlyCreatedDBObject(bRef, true);
                                    }
                                }
                            }
                            finally
                            {
                                dwgTrans.Commit();
                            }
                        }

                        // A database that was opened from file is saved back to the same path, because
                        // otherwise the new references would be lost; it is disposed in finally, also
                        // after an error.
                        if (is_outer && db != null)
                        {
                            DwgHelper.SaveAs(db, dwgFilePath);
                        }
                    }
                }
                finally
                {
                    if (is_outer && db != null)
                    {
                        db.Dispose();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 图块信息
        /// </summary>
        #region 
        /// <summary>
        /// 获取BlockScaleFactors最大值
        /// </summary>
        /// <param name="dwgfilepath"></param>
        /// <returns></returns>
        public static double[] GetBlockScaleFactors(string dwgfilepath)
        {
            // Starts from {1,1,1}, so the result is the array of the row whose X factor is the
            // largest and above 1; with none above 1 the default is returned. Example: X factors
            // 0.5, 2 and 1.5 give the array with X = 2.
            double[] max_scalefactors = new double[] { 1, 1, 1 };
            // is_ez_block is true, so only blocks named in CadUtility.AllBlockList are compared.
            DataTable block_list = GetBlockReference(dwgfilepath, true);
            foreach (DataRow dr in block_list.Rows)
            {
                double[] scalefactors = dr["ScaleFactors"] as double[];
                if (max_scalefactors == null)
                {
                    max_scalefactors = scalefactors;
                }
                else
                {
                    // Only the X factor is compared, and on a tie the earlier row is kept.
                    if (scalefactors[0] > max_scalefactors[0])
                    {
                        max_scalefactors = scalefactors;
                    }
                }
            }
            return max_scalefactors;
        }
        #endregion

        /// <summary>
        /// 根据BlockTableRecord编号获取该BlockTableRecord对象
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="btrId">btr的编号</param>
        /// <returns>BlockTableRecord</returns>
        public static BlockTableRecord GetBlockTableRecord(string dwgFilePath, ObjectId btrId)
        {
            // Same open, read and commit pattern as GetBlockExtents; null when the drawing cannot
            // be opened.
            bool is_outer_db = false;
            Database db = null;
            try
            {
                using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out is_outer_db, false);
                    if (db == null)
                    {
                        return null;
                    }

                    using (DwgTransaction trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            BlockTableRecord tableRecord = GetBlockTableRecord(db, trans, btrId);
                            return tableRecord;
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                if (is_outer_db && db != null)
                {
                    db.Dispose();
                }
            }
        }
        public static BlockTableRecord GetBlockTableRecord(Database db, DwgTransaction blockTrans, ObjectId btrId)
        {
            // Opens the record read-only.
            return GetBlockTableRecord(db, blockTrans, btrId, OpenMode.ForRead);
        }
        public static BlockTableRecord GetBlockTableRecord(Database db, DwgTransaction blockTrans, ObjectId btrId, OpenMode openMode)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // The direct cast throws InvalidCastException when btrId names something other
                // than a block record; erased records are not opened.
                BlockTableRecord tableRecord = (BlockTableRecord)blockTrans.GetObject(btrId, openMode, false);
                return tableRecord;
            }
        }

        /// <summary>
        /// 设置块定名
        /// </summary>
        public static void SetBlockTableRecordName(Database db, DwgTransaction blockTrans, ObjectId btrId, string newBlockName)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // Empty names and a null database change nothing.
                if (string.IsNullOrEmpty(newBlockName) || db == null)
                {
                    return;
                }
                BlockTableRecord tableRecord = (BlockTableRecord)blockTrans.GetObject(btrId, OpenMode.ForWrite, false);
                // The rename only happens when the names differ beyond case, so turning "abc" into
                // "ABC" is ignored.
                if (tableRecord != null && !string.Equals(tableRecord.Name, newBlockName, StringComparison.OrdinalIgnoreCase))
                {
                    tableRecord.Name = newBlockName;
                }
            }
        }

        /// <summary>
        /// 导入块
        /// </summary>
        public static bool ImportBlock(Database destDb, string blockFilePath, string blockName, bool reverse, out string errorMessage)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(destDb);
            lock (dwg_locker)
            {
                bool ret = true;
                errorMessage = null;

                // The source database is built without a document and disposed in finally,
                // whatever the outcome.
                Database tmpSourceDb = new Database(false, true);
                try
                {
                    DwgHelper.ReadDwgFile(tmpSourceDb, blockFilePath);
                    ObjectIdCollection objIds = new ObjectIdCollection();

                    using (DwgTransaction tr = new DwgTransaction(tmpSourceDb, null))
                    {
                        try
                        {
                            // Proxy entities that DwgHelper disallows are removed from the source
                            // before anything is copied.
                            DwgHelper.RemoveNotAllowedProxyEntities(blockFilePath, tmpSourceDb, tr);

                            BlockTable blkTbl = (BlockTable)tr.GetObject(tmpSourceDb.BlockTableId, OpenMode.ForRead, false);
                            foreach (ObjectId btrId in blkTbl)
                            {
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead, false);
                                // Only named, non-layout definitions equal to blockName ignoring
                                // case are collected; block names are unique ignoring case, so
                                // objIds ends with zero or one entry.
                                if (!btr.IsAnonymous && !btr.IsLayout && string.Equals(btr.Name, blockName, StringComparison.OrdinalIgnoreCase))
                                {
                                    objIds.Add(btrId);
                                }
                            }

                            // When the source file has no definition with this name, the whole
                            // file is inserted as a definition under that name (name_mirror when
                            // mirrored). The method returns false, with a message, only if that
                            // insert throws.
                            if (objIds.Count == 0)
                            {
                                try
                                {
                                    destDb.Insert(reverse ? blockName + "_mirror" : blockName, tmpSourceDb, false);
                                }
                                catch
                                {
                                    ret = false;
                                    errorMessage = string.Format("块文件【{0}】中不存在【{0}】的块定义，已截取块文件中块定义并再次插入！", blockName);
                                }
                            }
                            else
                            {
                                //取回第一个块定义名 并改为 放入的新建块名 避免重复
                                if (reverse)
                                {
                                    // For a mirrored import the source definition is renamed to
                                    // name_mirror before cloning, so the destination gains a
                                    // separate mirrored definition and a plain one of the same
                                    // name is left alone.
                                    SetBlockTableRecordName(tmpSourceDb, tr, objIds[0], blockName + "_mirror");
                                }
                                using (IdMapping m = new IdMapping())
                                {
                                    // WblockCloneObjects copies the definition and what it depends
                                    // on into the destination block table;
                                    // DuplicateRecordCloning.Replace overwrites a same-named
                                    // definition already there.
                                    tmpSourceDb.WblockCloneObjects(objIds, destDb.BlockTableId,
                                        m, DuplicateRecordCloning.Replace, false);
                                }
                            }
                        }
                        finally
                        {
                            // The commit only affects the side database, which is disposed right
                            // after.
                            tr.Commit();
                        }
                    }
                }
                finally
                {
                    tmpSourceDb.Dispose();
                }
                return ret;
            }
        }

        /// <summary>
        /// 导入块 并以Jig形式插入指定的块 相对较慢
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="blockFile"></param>
        /// <param name="insertBlockName"></param>
        /// <param name="scale"></param>
        /// <param name="rotate"></param>
        /// <param name="reverse"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static BlockReference ImportAndInsertBlockWithJig(string dwgFilePath, string blockFile, string insertBlockName,
            double scale, double rotate, bool reverse, ref string errorMessage)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (dwg_locker)
            {
                BlockReference bref = null;
                // With no open document for the path, null is returned and errorMessage is left as
                // the caller passed it.
                Document currDoc = DwgHelper.GetArxDocument(dwgFilePath);
                if (currDoc != null)
                {
                    try
                    {
                        bool ImportBlockRet = false;
                        using (DwgLocker dwgLocker = new DwgLocker(currDoc))
                        {
                            // The progress display covers only the import and closes before the
                            // jig starts.
                            using (new Progress("加载图块库(首次使用耗时较长)..", false))
                            {
                                ImportBlockRet = ImportBlock(currDoc.Database, blockFile, insertBlockName, reverse, out errorMessage);
                            }
                            if (ImportBlockRet)
                            {
                                // The jig gets this method's scale, rotation and reverse flag, so a
                                // mirrored import is found by its name_mirror name.
                                bref = BlockHelper.InsertBlockWithJig(currDoc, insertBlockName, scale, rotate, reverse, false);
                            }
                        }
                        // When the import reports failure, the whole file is inserted instead
                        // through the overload that prompts for a point.
                        if (!ImportBlockRet)
                        {
                            bref = BlockHelper.InsertBlock(dwgFilePath, blockFile, insertBlockName, reverse);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are reported only through errorMessage, replacing any message
                        // ImportBlock set.
                        errorMessage = ex.Message;
                    }
                }
                return bref;
            }
        }

        /// <summary>
        /// 直接插入指定的块
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="insertBlockName"></param>
        /// <param name="scale"></param>
        /// <param name="rotate"></param>
        /// <param name="continuousSelPointInsert"></param>
        /// <returns></returns>
        public static BlockReference InsertBlockWithJig(Document doc, string insertBlockName, double scale, double rotate, bool continuousSelPointInsert)
        {
            // Non-mirrored jig insert.
            return InsertBlockWithJig(doc, insertBlockName, scale, rotate, false, continuousSelPointInsert);
        }
        public static BlockReference InsertBlockWithJig(Document doc, string insertBlockName, double scale, double rotate, bool reverse, bool continuousSelPointInsert)
        {
            // This lock is keyed by the document's name, unlike the overloads keyed by a Database.
            object dwg_locker = DwgLocker.GetGlobalLocker(doc.Name);
            lock (dwg_locker)
            {
                BlockReference bref = null;

                Database db = doc.Database;
                Editor ed = doc.Editor;

                using (DwgLocker dwgLocker = new DwgLocker(doc))
                {
                    using (DwgTransaction acTrans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // A mirrored insert looks for the name_mirror definition that
                            // ImportBlock creates when reverse is set.
                            insertBlockName = reverse ? insertBlockName + "_mirror" : insertBlockName;

                            //插入块定义
                            ObjectId btrId = BlockHelper.GetBlockForInsert(db, acTrans, insertBlockName);
                            Point3d position = new Point3d(0, 0, 0);
                            // The reference starts at the origin with the given rotation and a
                            // uniform scale; the jig sets its final position.
                            BlockReference br = new BlockReference(position, btrId);
                            br.Rotation = rotate;
                            br.ScaleFactors = new Scale3d(scale);

                            //设置位置
                            BlockJig brJig = new BlockJig(br, continuousSelPointInsert);
                            // Editor.Drag runs the interactive jig; only an OK result appends the
                            // reference, otherwise nothing is added and null is returned.
                            PromptResult jrRes = ed.Drag(brJig);
                            if (jrRes.Status == PromptStatus.OK)
                            {
                                BlockTableRecord blockTbRecord = GetCurrModelSpaceBlock(acTrans, db, OpenMode.ForWrite);

                                // The entity held by the jig replaces br so that its dragged
                                // position is used.
                                br = brJig.GetEntity() as BlockReference;
                                blockTbRecord.AppendEntity(br);
                                if (reverse)
                                {
                                    // Mirroring runs after placement and through the insertion
                                    // point, so the reference stays where the user put it and
                                    // flips left to right.
                                    ReverseBlock(br, br.Position);
                                }
                                acTrans.AddNewlyCreatedDBObject(br, true);
                                bref = br;
                            }
                        }
                        finally
                        {
                            // The commit in finally also runs when the jig is cancelled,
                            // committing a transaction with nothing new in it.
                            acTrans.Commit();
                        }
                    }
                }
                return bref;
            }
        }

        /// <summary>
        /// 直接插入指定的块
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="blockName"></param>
        /// <param name="scale"></param>
        /// <param name="rotate"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static BlockReference InsertBlock(Database db, DwgTransaction trans, string blockName,
            double scale, double rotate, double[] point)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // point must hold three values for the Point3d array constructor.
                Point3d position = new Point3d(point);
                BlockReference bref = null;

                // The definition is looked up ignoring case through GetBlockForInsert.
                ObjectId btrId = GetBlockForInsert(db, trans, blockName);
                BlockTable b = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                BlockTableRecord blockTbRecord = GetCurrModelSpaceBlock(trans, db, OpenMode.ForWrite);
                BlockReference br = new BlockReference(position, btrId);
                br.Rotation = rotate;
                br.ScaleFactors = new Scale3d(scale);
                // The reference is appended to the current tab's space and registered with the
                // caller's transaction, which the caller commits.
                blockTbRecord.AppendEntity(br);
                trans.AddNewlyCreatedDBObject(br, true);
                bref = br;
                return bref;
            }
        }

        /// <summary>
        /// 导入块
        /// </summary>
        public static bool ImportBlock(Database destDb, string blockFilePath, string blockName, out string errorMessage)
        {
            // Non-mirrored import.
            return ImportBlock(destDb, blockFilePath, blockName, false, out errorMessage);
        }

        /// <summary>
        /// 选择【图块】图例中的所有实体(包括已经前段破坏的图块)
        /// </summary>
        /// <param name="arxDoc"></param>
        /// <param name="trans"></param>
        public static ObjectIdCollection SelectBlockEntitys(Document arxDoc, DwgTransaction trans, DataRow dwgRow, out Extents3d block_exts)
        {
            // The row's Handle column is converted to long and resolved as a handle in the
            // document's database.
            ObjectId blockid = DwgHelper.GetObjectId(arxDoc.Database, Convert.ToInt64(dwgRow["Handle"]), true);
            return SelectBlockEntitys(arxDoc, trans, blockid, dwgRow, out block_exts);
        }
        public static ObjectIdCollection SelectBlockEntitys(Document arxDoc, DwgTransaction trans, long blockid, DataRow dwgRow, out Extents3d block_exts)
        {
            // This overload converts a long through DwgHelper.GetObjectId(long) rather than as a
            // handle.
            ObjectId blockobjid = DwgHelper.GetObjectId(blockid);
            return SelectBlockEntitys(arxDoc, trans, blockobjid, dwgRow, out block_exts);
        }
        public static ObjectIdCollection SelectBlockEntitys(Document arxDoc, DwgTransaction trans, ObjectId blockid, DataRow dwgRow, out Extents3d block_exts)
        {
            ObjectIdCollection objIds = null;
            block_exts = new Extents3d();

            // The as cast is followed by member access, so blockid must name an entity.
            Entity blockRef = trans.GetObject(blockid, OpenMode.ForRead) as Entity;
            if (!blockRef.IsErased && !blockRef.IsDisposed)
            {
                //更新当前视图为图块的视图 否则显示的外部块可能不可选
                CadUtility.OpenDocument(arxDoc.Name);

                // The extents from DwgHelper.GetExtents3d are zoomed to first, because editor
                // window selection only finds objects shown on screen.
                block_exts = DwgHelper.GetExtents3d(blockRef, dwgRow);
                CadUtility.ZoomWindow(block_exts.MinPoint.ToArray(), block_exts.MaxPoint.ToArray());
                // SelectCrossingWindow takes points in the current UCS, so the world-coordinate
                // box is moved by the inverse UCS matrix; when the UCS equals the WCS this changes
                // nothing.
                block_exts.TransformBy(arxDoc.Editor.CurrentUserCoordinateSystem.Inverse());
                // A crossing window returns everything that touches the box, so parts of
                // neighbouring objects come back too.
                PromptSelectionResult selRet = arxDoc.Editor.SelectCrossingWindow(block_exts.MinPoint, block_exts.MaxPoint);
                if (selRet != null && selRet.Value != null)
                {
                    objIds = new ObjectIdCollection(selRet.Value.GetObjectIds());
                }
            }
            // An empty collection, never null, is returned when nothing is selected or the object
            // is erased.
            return objIds == null ? new ObjectIdCollection() : objIds;
        }

        /// <summary>
        /// 选择布局空间中的所有实体(包括已经前段破坏的图块)
        /// </summary>
        /// <param name="arxDoc"></param>
        /// <param name="trans"></param>
        public static ObjectIdCollection SelectLayoutEntitys(Document arxDoc, DwgTransaction trans, ViewTableRecord vtr, string layoutSpace)
        {
            ObjectIdCollection objIds = null;

            string fspacename = DwgHelper.GetFirstSpaceName();
            // layoutSpace counts as model space when it equals DwgHelper.GetFirstSpaceName()
            // ignoring case.
            bool isMSpace = string.Equals(layoutSpace, fspacename, StringComparison.OrdinalIgnoreCase);
            DBDictionaryEntry dictEntry = DwgHelper.GetDBDictionaryEntry(arxDoc.Database, trans, layoutSpace);

            // When the lookup yields an entry with no key, neither branch runs and an empty
            // collection is returned.
            if (!string.IsNullOrEmpty(dictEntry.Key))
            {
                if (isMSpace)
                {
                    // In the first space everything is selected after zooming to the drawing
                    // extents.
                    CadUtility.ZoomExtents();
                    PromptSelectionResult selRet = arxDoc.Editor.SelectAll();
                    if (selRet != null && selRet.Value != null)
                    {
                        objIds = new ObjectIdCollection(selRet.Value.GetObjectIds());
                    }
                }
                else
                {
                    Layout layout = trans.GetObject(dictEntry.Value, OpenMode.ForRead) as Layout;

                    // For a paper layout, the layout's Extents are zoomed to and converted to the
                    // current UCS, then crossing-selected as in SelectBlockEntitys.
                    Extents3d box = layout.Extents;
                    CadUtility.ZoomWindow(box.MinPoint, box.MaxPoint);
                    box.TransformBy(arxDoc.Editor.CurrentUserCoordinateSystem.Inverse());
                    PromptSelectionResult selRet = arxDoc.Editor.SelectCrossingWindow(box.MinPoint, box.MaxPoint);
                    if (selRet != null && selRet.Value != null)
                    {
                        objIds = new ObjectIdCollection(selRet.Value.GetObjectIds());
                    }
                }
            }
            return objIds == null ? new ObjectIdCollection() : objIds;
        }

        /// <summary>
        /// 导出图块到文件(以图块四个点的范围)
        /// </summary>
        /// <param name="dwgFileName">当前打开的文件</param>
        /// <param name="blockid">图块编号</param>
        /// <param name="saveFileName">保存的文件地址</param>
        /// <param name="layoutSpace">要切割的布局空间</param>
        #region 导出图块到文件(以图块四个点的范围)
        public static void SplitBlock(string dwgFileName, long blockid, string saveFileName, string layoutSpace, bool addChildPath, System.Data.DataRow dwgRow)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgFileName);
            lock (dwg_locker)
            {
                // A zero id or empty target path ends the method before any document lookup.
                if (blockid == 0) return;
                if (string.IsNullOrEmpty(saveFileName)) return;

                Document arxDoc = DwgHelper.GetArxDocument(dwgFileName);
                if (arxDoc == null) return;

                using (DwgLocker dwgLocker = new DwgLocker(arxDoc))
                {
                    Database db = arxDoc.Database;
                    // Only the file name part of the target is used in the log lines.
                    string saveFileName2 = Path.GetFileName(saveFileName);
                    using (DwgTransaction trans = new DwgTransaction(db, dwgLocker))
                    {
                        //强制打印无签字区
                        try
                        {
                            Log.Write2("开始强制打印输出无签字区: " + saveFileName2);
                            // SetSignLayerIsOff is called with false and the
                            // BIMHelper.PrintSignLayer layer is switched off before selection; the
                            // outer finally calls SetSignLayerIsOff again with
                            // !ShowSignValueLayerAlways, so the layer state is reset whatever
                            // happens.
                            DwgHelper.SetSignLayerIsOff(db, trans, false);
                            DwgHelper.SetLayerIsOff(db, trans, BIMHelper.PrintSignLayer, true);

                            string fspacename = DwgHelper.GetFirstSpaceName();
                            bool isMSpace = string.Equals(layoutSpace, fspacename, StringComparison.OrdinalIgnoreCase);

                            // The current view is saved because the selection helpers zoom; the
                            // inner finally restores it.
                            ViewTableRecord originView = CadUtility.GetCurrentView(arxDoc);
                            try
                            {
                                Extents3d block_exts = new Extents3d();
                                Log.Write2("开始SelectBlockEntitys: " + saveFileName2);

                                // The selection is a crossing window over the block's extents, so
                                // it holds every entity touching that area, not only the block.
                                ObjectIdCollection objIds = SelectBlockEntitys(arxDoc, trans, blockid, dwgRow, out block_exts);
                                if (objIds.Count > 0)
                                {
                                    Database saveDb = null;
                                    bool deleteTmp = false;
                                    try
                                    {
                                        // Two copy routes: in the first space Wblock copies just
                                        // the selected objects, and if that throws, or for any
                                        // other layout, CopyLayout builds a trimmed copy of the
                                        // whole drawing file.
                                        if (isMSpace)
                                        {
                                            #region 布局空间中的图块选图块拷贝方式
                                            try
                                            {
                                                Log.Write2("布局空间中的图块选图块拷贝方式: " + saveFileName2);
                                                // Database.Wblock returns a new database with the
                                                // selected objects and what they depend on, using
                                                // the box's min point as base point.
                                                saveDb = db.Wblock(objIds, block_exts.MinPoint);
                                            }
                                            catch (Exception ex1)
                                            {
                                                //无法直接保存时采用另一种拷贝方式: 把所需的布局拷贝到一个临时的dwg中切割
                                                Log.Write(ex1);
                                                Log.Write2("布局空间中的图块选图块拷贝方式异常,转为块二次复制: " + saveFileName2);

                                                // deleteTmp marks a database that was read from a
                                                // temporary copy, whose file is deleted after
                                                // saving.
                                                deleteTmp = true;
                                                saveDb = CopyLayout(saveFileName2, arxDoc, trans, originView, fspacename, block_exts, objIds, saveFileName);
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            #region 布局空间中的所有实体选图块拷贝方式
                                            Log.Write2("布局空间中的所有实体选图块拷贝方式: " + saveFileName2);
                                            deleteTmp = true;
                                            saveDb = CopyLayout(saveFileName2, arxDoc, trans, originView, layoutSpace, block_exts, objIds, saveFileName);
                                            #endregion
                                        }
                                        if (saveDb != null)
                                        {
                                            using (DwgTransaction saveDbTrans = new DwgTransaction(saveDb, null))
                                            {
                                                try
                                                {
                                                    Log.Write2("SetBlockDb: " + saveFileName2);
                                                    // SetBlockDb switches off sign-prefixed layers in
                                                    // the copy; ClipAllXref clips its xrefs to the block
                                                    // box only on the first-space route.
                                                    SetBlockDb(saveDb, saveDbTrans);
                                                    Log.Write2("ClipAllXref: " + saveFileName2);
                                                    ClipAllXref(saveDb, saveDbTrans, isMSpace, block_exts.MinPoint, block_exts.MaxPoint, addChildPath);
                                                    Log.Write2("ClipAllXref End: " + saveFileName2);
                                                }
                                                finally
                                                {
                                                    saveDbTrans.Commit();
                                                }
                                            }
                                            // The copy is saved only after its transaction
                                            // commits, so the layer changes and clips are in the
                                            // saved file.
                                            DwgHelper.SaveAs(saveDb, saveFileName);
                                        }
                                    }
                                    finally
                                    {
                                        if (saveDb != null)
                                        {
                                            // The file name is read before Dispose because the
                                            // database object cannot be used afterwards.
                                            string tmpFile = saveDb.Filename;
                                            saveDb.Dispose();
                                            // The temporary file is deleted only when it lies
                                            // under BIMHelper.TempDirectory and is not the target
                                            // file itself.
                                            if (deleteTmp && tmpFile.StartsWith(BIMHelper.TempDirectory)
                                                && !tmpFile.Equals(saveFileName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                FileService.DeleteFile(tmpFile);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                CadUtility.SetCurrentView(arxDoc, originView);
                            }
                        }
                        finally
                        {
                            Log.Write2("结束强制打印输出无签字区: " + saveFileName2);
                            DwgHelper.SetSignLayerIsOff(db, trans, !BIMHelper.ShowSignValueLayerAlways);

                            //清理无用的数据
                            Log.Write2("清理无用的数据: " + saveFileName2);
                            // Purge runs on the open drawing in the same transaction, after the
                            // export has been saved.
                            DwgHelper.PurgeDwgData(db, trans);

                            Log.Write2("结束清理无用的数据: " + saveFileName2);
                            trans.Commit();
                        }
                    }
                }
            }
        }

        private static Database CopyLayout(string fileName, Document arxDoc, DwgTransaction trans, ViewTableRecord originView,
            string layoutSpace, Extents3d block_exts, ObjectIdCollection objIds, string saveFileName)
        {
            Database currDb = arxDoc.Database;

            List<string> otherLayouts = new List<string>();
            string fspacename = DwgHelper.GetFirstSpaceName();

            // The temporary copy's path is the target's base name plus a fixed suffix in
            // BIMHelper.TempDirectory, with no extension: for target A1.dwg it is
            // A1__REPLACE_SAPCE there, so exports to the same name reuse that path.
            string unspacename = Path.Combine(BIMHelper.TempDirectory, Path.GetFileNameWithoutExtension(saveFileName) + "__REPLACE_SAPCE");
            Log.Write2("开始创建临时图块: " + fileName);
            DBDictionary layoutDict = (DBDictionary)trans.GetObject(currDb.LayoutDictionaryId, OpenMode.ForRead);
            // otherLayouts gets every layout except the wanted one and the first space; their
            // entities are erased and their entries removed from the copy.
            foreach (DBDictionaryEntry dictEntry in layoutDict)
            {
                if (!string.Equals(dictEntry.Key, layoutSpace, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(dictEntry.Key, fspacename, StringComparison.OrdinalIgnoreCase))
                {
                    otherLayouts.Add(dictEntry.Key);
                }
            }

            Log.Write2("开始SelectLayoutEntitys: " + fileName);
            List<long> delHandles = new List<long>();
            // Entities in layoutSpace that are not in the block's selection are marked for
            // deletion too, so the copy keeps only what touched the block box.
            ObjectIdCollection objIds2 = SelectLayoutEntitys(arxDoc, trans, originView, layoutSpace);
            foreach (ObjectId id2 in objIds2)
            {
                if (!objIds.Contains(id2))
                {
                    delHandles.Add(id2.Handle.Value); //加入删除列表
                }
            }

            Log.Write2("开始GetEntityRecords: " + fileName);
            if (otherLayouts.Count > 0)
            {
                // Every object in the other layouts is marked for deletion; the Contains check
                // keeps handles unique.
                DwgHelper.GetEntityRecords(null, currDb, trans, OpenMode.ForRead, otherLayouts, false,
                    (t, bt, br, dbObj, spn, args) =>
                    {
                        if (!delHandles.Contains(dbObj.Handle.Value))
                        {
                            //加入删除列表
                            delHandles.Add(dbObj.Handle.Value);
                        }
                    });
            }

            Log.Write2("开始ZoomWindow: " + fileName);
            // Zooms back to the block box after the layout selection changed the view.
            CadUtility.ZoomWindow(block_exts.MinPoint, block_exts.MaxPoint);

            Log.Write2("开始拷贝所有 " + fileName);
            //拷贝所有
            FileService.CopyFile(arxDoc.Name, unspacename, true);

            Log.Write2("开始Database " + fileName);
            Database destDb = new Database(false, true);

            Log.Write2("开始ReadDwgFile " + fileName);
            // CloseInput is not called, so the copy stays tied to its file; this is why SplitBlock
            // disposes the database before deleting that file.
            destDb.ReadDwgFile(unspacename, FileShare.Read, false, null);

            Log.Write2("开始delHandles: " + fileName);
            using (DwgTransaction destDbTrans = new DwgTransaction(destDb, null))
            {
                try
                {
                    foreach (long handle in delHandles)
                    {
                        try
                        {
                            // A handle missing from the copy throws and is logged on its own, so
                            // the remaining handles are still erased.
                            ObjectId objId = destDb.GetObjectId(false, new Handle(handle), 0);
                            DBObject dbObj = destDbTrans.GetObject(objId, OpenMode.ForWrite);
                            if (dbObj != null)
                            {
                                dbObj.Erase(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }

                    Log.Write2("开始删除布局: " + fileName);
                    try
                    {
                        DBDictionary destLayoutDict = (DBDictionary)destDbTrans.GetObject(destDb.LayoutDictionaryId, OpenMode.ForWrite);
                        foreach (string otherLayout in otherLayouts)
                        {
                            // Removing a layout's dictionary entry drops that layout from the
                            // copy; an exception stops the remaining removals and is logged.
                            destLayoutDict.Remove(otherLayout);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }

                    Log.Write2("结束临时图块 " + fileName);
                }
                finally
                {
                    destDbTrans.Commit();
                }
            }

            Log.Write2("结束复制所有布局 " + fileName);

            // The caller owns the returned database and must dispose it.
            return destDb;
        }

        #endregion

        public static void SetBlockDb(Database db, DwgTransaction trans)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                //设置签字层暂时不可见
                LayerTable lTbl = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                foreach (ObjectId layerId in lTbl)
                {
                    LayerTableRecord lRcd = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForWrite);
                    // Every layer whose name starts with DwgHelper.s_Sign_Prefix, ignoring case,
                    // is switched off; no layer is switched on here.
                    if (lRcd != null && lRcd.Name.StartsWith(DwgHelper.s_Sign_Prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        lRcd.IsOff = true;
                    }
                }
            }
        }

        /// <summary>
        /// xref裁剪
        /// </summary>
        /// <param name="db"></param>
        public static void ClipAllXref(Database db, DwgTransaction tr, bool doClipXref, Point3d minPoint, Point3d maxPoint, bool addChildPath)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                // searchPath is the relative prefix ".\"; with addChildPath, xref paths starting
                // with it get it added again, so ".\a.dwg" becomes ".\.\a.dwg".
                string searchPath = @".\";

                XrefGraph xg = DwgHelper.GetHostDwgXrefGraph(db);
                if (xg != null)
                {
                    //忽略顶层
                    for (int i = 1; i < xg.NumNodes; i++)
                    {
                        // Node 0 of an xref graph is the host drawing, which is why the loop
                        // starts at index 1.
                        XrefGraphNode xNode = xg.GetXrefNode(i);
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(xNode.BlockTableRecordId, OpenMode.ForWrite);

                        //外部参照的所有插入图块
                        ObjectIdCollection insertBtrIds = btr.GetBlockReferenceIds(false, false);
                        if (addChildPath && btr.PathName.StartsWith(searchPath))
                        {
                            btr.PathName = searchPath + btr.PathName;
                        }
                        // Clipping runs only with doClipXref and when the xref has more than one
                        // reference, and every such reference gets the same world box.
                        if (doClipXref && insertBtrIds.Count > 1)
                        {
                            foreach (ObjectId obId in insertBtrIds)
                            {
                                XrefClip(db, tr, obId, minPoint, maxPoint);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// xref裁剪
        /// </summary>
        /// <param name="xrefid"></param>
        public static void XrefClip(Database db, DwgTransaction tr, ObjectId xrefid, Point3d pt1, Point3d pt2)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(db);
            lock (dwg_locker)
            {
                SpatialFilter sFilter = null;
                try
                {
                    BlockReference insRef = (BlockReference)tr.GetObject(xrefid, OpenMode.ForRead);
                    // The world box corners are carried into the reference's block space with the
                    // inverse block transform, because the spatial filter is defined in the xref's
                    // own coordinates.
                    pt1 = pt1.TransformBy(insRef.BlockTransform.Inverse());
                    pt2 = pt2.TransformBy(insRef.BlockTransform.Inverse());

                    // The corners are reordered into true min and max after the transform, since
                    // rotation or mirroring can swap them: a 180° rotation turns (0,0)-(10,5) into
                    // (0,0) and (-10,-5), giving min (-10,-5) and max (0,0).
                    Point2d a = new Point2d(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y));
                    Point2d b = new Point2d(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y));
                    Point2dCollection ptColl = new Point2dCollection(2) { a, b };
                    // Two points define a rectangular boundary, with Z as normal, zero elevation,
                    // zero front and back clip, and the filter enabled.
                    SpatialFilterDefinition filterDef = new SpatialFilterDefinition(ptColl, Vector3d.ZAxis, 0.0, 0.0, 0.0, true);
                    sFilter = new SpatialFilter();
                    sFilter.Definition = filterDef;

                    // The extension dictionary is created on demand; the reference was opened for
                    // read, so it is upgraded only for that step.
                    if (insRef.ExtensionDictionary == ObjectId.Null)
                    {
                        insRef.UpgradeOpen();
                        insRef.CreateExtensionDictionary();
                        insRef.DowngradeOpen();
                    }
                    DBDictionary extDict = (DBDictionary)tr.GetObject(insRef.ExtensionDictionary, OpenMode.ForWrite);

                    // The clip is stored at ACAD_FILTER then SPATIAL in the reference's extension
                    // dictionary, where AutoCAD reads xref clip boundaries; an existing SPATIAL
                    // entry is removed and replaced.
                    if (extDict.Contains(FILTER_LAYER))
                    {
                        DBDictionary filterDict = (DBDictionary)tr.GetObject(extDict.GetAt(FILTER_LAYER), OpenMode.ForWrite);
                        if (filterDict.Contains(SPATIAL_LAYER))
                        {
                            filterDict.Remove(SPATIAL_LAYER);
                        }
                        filterDict.SetAt(SPATIAL_LAYER, sFilter);
                    }
                    else
                    {
                        // A new filter dictionary is added to the extension dictionary and to the
                        // transaction before the filter is placed in it.
                        DBDictionary filtDict = new DBDictionary();
                        extDict.SetAt(FILTER_LAYER, filtDict);
                        tr.AddNewlyCreatedDBObject(filtDict, true);
                        filtDict.SetAt(SPATIAL_LAYER, sFilter);
                    }
                }
                finally
                {
                    // The new filter object is registered with the transaction in finally.
                    tr.AddNewlyCreatedDBObject(sFilter, true);
                }
            }
        }

        /// <summary>
        /// 检测绘图区是否显示签字区(仅限于显示签字图层可设置成无签字)
        /// </summary>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static bool CheckIsEnableLayer(string layerName)
        {
            // True only for the print sign layer, WALL, or names starting with IFC_Annotation
            // ignoring case; the first two are exact, case-sensitive comparisons, and
            // CheckBlockDwgFile passes upper-cased names.
            if (string.IsNullOrEmpty(layerName))
            {
                return false;
            }
            else if (string.Equals(layerName, BIMHelper.PrintSignLayer))
            {
                return true;
            }
            else if (string.Equals(layerName, "WALL"))
            {
                return true; //绘图区布局边框线
            }
            else if (layerName.StartsWith("IFC_Annotation", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测块定义dwg图是否满足【需求】
        /// 1. dwg版本不高于2013版
        /// 2. 图层名只能是允许的图层，且必须含签字图层
        /// 3. DEFPOINTS中最多只有一个图元
        /// 4. 含 【 SignDrawer签字区】 和 【 SignValueText签字值】 图块，并且只有一个
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CheckBlockDwgFile(string dwgFilePath, int dwgType)
        {
            string errPre = "块定义Dwg文件不符合规范：\r\n";

            string dwgVer = DwgHelper.GetDwgFileVersion(dwgFilePath);
            if (string.Compare(dwgVer, "AC2013") > 0)
            {
                BIMHelper.ShowMessage(errPre + "图块只能在2013及以下版本Dwg文件使用");
                return false;
            }

            // When the read check fails, the method returns false without showing a message of its
            // own.
            if (!DwgHelper.CheckReadDwgFile(dwgFilePath, true))
            {
                return false;
            }

            if (!DwgHelper.CheckIsWCS(dwgFilePath))
            {
                BIMHelper.ShowMessage(errPre + "图块中 UCS 必须与 WCS 重合");
                return false;
            }

            //查找按钮使用的 除了wall_js不检查桩基和管线
            if (dwgType == (int)BIMDwgType.wall_js)
            {
                return true;
            }

            List<string> layerNames = DwgHelper.GetLayerNames(dwgFilePath, null);
            List<string> curr_layer_names = new List<string>();
            foreach (string layerName in layerNames)
            {
                // Names are upper-cased before both the allowed-layer test and the check that the
                // print sign layer exists, and the first disallowed layer stops the check.
                string layerName_U = layerName.ToUpper();
                curr_layer_names.Add(layerName_U);
                if (!CheckIsEnableLayer(layerName_U))
                {
                    BIMHelper.ShowMessage(errPre + "图块中只能有【" + BIMHelper.PrintSignLayer + "】图层");
                    return false;
                }
            }

            if (!curr_layer_names.Contains(BIMHelper.PrintSignLayer))
            {
                BIMHelper.ShowMessage(errPre + "图块中必须存在【" + BIMHelper.PrintSignLayer + "】图层");
                return false;
            }

            // References are counted across the whole drawing through the file-path
            // GetBlockReferences; exactly one must exist.
            DataTable dt_blockRefs = GetBlockReferences(dwgFilePath);
            if (dt_blockRefs.Rows.Count == 0)
            {
                BIMHelper.ShowMessage(errPre + "图块中必须含有一个【SignDrawer签字区】和【SignValueText签字值】块");
                return false;
            }
            else if (dt_blockRefs.Rows.Count > 1)
            {
                BIMHelper.ShowMessage(errPre + "图块中只能含有一个【SignDrawer签字区】和【SignValueText签字值】 块对");
                return false;
            }

            string firstBlockName = dt_blockRefs.Rows[0]["Name"].ToString();
            if (firstBlockName.Length > 2)
            {
                BIMHelper.ShowMessage(errPre + "图块中续设计单位不可超过 \"牶\" 可两个字");
                return false;
            }

            //检查第1个块
            string errormesssage = null;
            // DwgHelper.CheckSignBlockRow checks the table against BIMHelper.SignDrawerBlockName
            // and supplies the error text shown.
            if (!DwgHelper.CheckSignBlockRow(BIMHelper.SignDrawerBlockName, dt_blockRefs, false, out errormesssage))
            {
                BIMHelper.ShowMessage(errPre + errormesssage);
                return false;
            }

            //通过DWT文件儿新建dwg有可能没有该层
            if (!DwgHelper.IsDWTFile(dwgFilePath))
            {
                // For files that are not DWT templates, more than one entity on DEFPOINTS fails;
                // an empty DEFPOINTS layer passes.
                List<Entity> entitys = DwgHelper.GetLayerEntitys(dwgFilePath, "DEFPOINTS");
                if (entitys.Count > 1)
                {
                    BIMHelper.ShowMessage(errPre + "图层【DEFPOINTS】必须存在且只有一个图元块中作为路径布局的锚点");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 要切割的 外部参照 xref源 节点中的PathName去搜索匹配节点
        /// </summary>
        /// <param name="xrefRecords_src"></param>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static BlockTableRecord GetSrcXrefRecord(List<BlockTableRecord> xrefRecords_src, string pathName)
        {
            foreach (BlockTableRecord record in xrefRecords_src)
            {
                // Leading dots and backslashes are stripped from the record's path so a relative
                // path can match by suffix: "..\sub\a.dwg" trims to "sub\a.dwg", which matches a
                // full path ending in "\proj\sub\a.dwg". The first match wins.
                string trim_path = record.PathName.TrimStart(new char[] { '.', '\\' });
                if (record.PathName == pathName || pathName.EndsWith(trim_path))
                {
                    return record;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取在矩形范围内的图块
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="d_point1"></param>
        /// <param name="d_point2"></param>
        /// <param name="is_ez_block"></param>
        /// <returns></returns>
        public static List<BlockReference> GetBlockReferences(string dwgFilePath, double[] d_point1, double[] d_point2, bool is_ez_block, OpenMode openMode)
        {
            List<BlockReference> blocks = new List<BlockReference>();

            Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            // Reuses the full block scan, restricted to CadUtility.AllBlockList names when
            // is_ez_block is set.
            DataTable block_list = GetBlockReference(dwgFilePath, is_ez_block);
            if (block_list != null)
            {
                foreach (DataRow dr in block_list.Rows)
                {
                    BlockReference bref = dr["BlockReference"] as BlockReference;
                    if (bref != null)
                    {
                        Extents3d exts = DwgHelper.GetExtents3d(bref);
                        // A reference is kept when its bounding box contains at least one of the
                        // two given points.
                        if (DwgHelper.ContainsPoint(exts, new Point3d(d_point1))
                            || DwgHelper.ContainsPoint(exts, new Point3d(d_point2)))
                        {
                            blocks.Add(bref);
                        }
                    }
                }
            }
            return blocks;
        }

        /// <summary>
        /// 是否允许清理该块定义(捆绑等产生的块定义不清理)
        /// </summary>
        public static bool IsEnablePurgeBlockName(string blokName, bool isTangent)
        {
            // Prefix tests are case-sensitive, so XREFBIND_A is kept while xrefbind_a may be
            // purged.
            if (blokName.StartsWith("XREFBIND_") || blokName.StartsWith("$QDWALL_"))
            {
                return false; //捆绑时产生的
            }
            if (isTangent && blokName.StartsWith("$PART_F3D_"))
            {
                return false; //早期图块没有GUID
            }
            return true;
        }
        public static bool PurgeBlockTableRecords(Database db, DwgTransaction acTrans)
        {
            bool pvv_ret = false;

            // The in-tangent state decides whether $PART_F3D_ definitions are protected too.
            bool is_in_tangent = CadUtility.CheckIsInTangent();

            //保存范围
            List<string> g_filter_names = DataUtility.Split("*D,*PAPER_SPACE,*MODEL_SPACE", ',');

            //计算图块引用个数: bTbl.Purge 第一次只能删除第一层的块定义, 所以用自定义循环方法

            //需要删除的块定义列表
            List<BlockTableRecord> delBtrs = new List<BlockTableRecord>();

            BlockTable bTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForWrite, false);
            foreach (ObjectId btrId in bTbl)
            {
                BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(btrId, OpenMode.ForWrite, false);
                // Only plain definitions are candidates: xrefs, overlays, anonymous blocks and
                // layouts are skipped.
                if (!btr.IsFromOverlayReference && !btr.IsFromExternalReference
                    && !btr.IsErased && !btr.IsDisposed && !btr.IsAnonymous && !btr.IsLayout
                    && !g_filter_names.Contains(btr.Name.ToLower()))
                {
                    if (!IsEnablePurgeBlockName(btr.Name, is_in_tangent))
                    {
                        continue;
                    }

                    //计算块引用个数( 0 表示没有图块实体使用)
                    ObjectIdCollection ids2 = btr.GetBlockReferenceIds(true, false);
                    if (ids2.Count == 0)
                    {
                        delBtrs.Add(btr);
                    }
                }
            }

            // Definitions are erased after the scan so the table is not changed while being
            // enumerated; a failed erase is logged and the rest go on.
            foreach (BlockTableRecord btr2 in delBtrs)
            {
                try
                {
                    btr2.Erase(true);
                    pvv_ret = true;
                }
                catch (Exception er) { Log.Write(er); }
            }
            // True when at least one definition was erased.
            return pvv_ret;
        }

        /// <summary>
        /// 验证外部参照转楼层路径不能存在有图块旋转问题(正交不能90度的旋转)，
        /// spacename为空表示任何空间都满足，只考虑楼层路径空间的图块
        /// </summary>
        /// <param name="dwgFilePath">图块文件路径</param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        #region 验证外部参照转楼层路径不能存在有图块旋转问题(正交不能90度的旋转)
        public static bool CheckRotateAllowable(string dwgFilePath, out double rotation)
        {
            return CheckRotateAllowable(dwgFilePath, null, out rotation);
        }
        public static bool CheckRotateAllowable(string dwgFilePath, string spacename, out double rotation)
        {
            rotation = 0;

            // Non-DWG paths pass at once with rotation 0.
            if (!DwgHelper.IsDWGFile(dwgFilePath))
            {
                return true;
            }

            List<string> list_spacename = null;
            if (!string.IsNullOrEmpty(spacename))
            {
                // spacename is a comma-separated list of layout names; a null or empty value
                // checks every layout.
                list_spacename = DataUtility.Split(spacename, ',');
            }

            try
            {
                //获取图块信息
                DataTable blockInfoTable = BlockHelper.GetBlockReference(dwgFilePath, true);
                foreach (DataRow dr in blockInfoTable.Rows)
                {
                    string layoutName = dr["LayoutName"].ToString();
                    if (list_spacename != null && list_spacename.Count > 0 && !list_spacename.Contains(layoutName))
                    {
                        continue;
                    }
                    // rotation holds the last angle checked, so on a false result it is the angle
                    // that failed.
                    rotation = double.Parse(dr["Rotation"].ToString());
                    if (!CheckRotateIsAllowable(rotation))
                    {
                        return false;
                    }
                }
            }
            catch (System.Exception er) { Log.Write(er); }
            // Reached after all rows pass or after an exception, which is logged first.
            return true;
        }

        //检测是否含禁止旋转角度
        public static bool CheckRotateIsAllowable(double rotation)
        {
            bool isHRotate = false;
            bool isVRotate = false;
            // Convert.ToInt32 rounds to the nearest integer, so any angle from -0.5 to 0.5 radians
            // passes at once; 0.3 passes here while 1.0 goes on to the exact checks.
            if (Convert.ToInt32(rotation) == 0)
            {
                return true;
            }
            else
            {
                // Other angles pass when they equal 90°, 180° or 270° from DwgHelper.GetRotatePI
                // at 14 decimals, or when DwgHelper.GetRotateText gives text starting with NV.
                isHRotate = rotation.ToString("0.00000000000000") == (DwgHelper.GetRotatePI(90).ToString("0.00000000000000"));
                isVRotate = rotation.ToString("0.00000000000000") == (DwgHelper.GetRotatePI(180).ToString("0.00000000000000"));
            }

            bool isPVRotate = rotation.ToString("0.00000000000000") == (DwgHelper.GetRotatePI(270).ToString("0.00000000000000"));
            bool isUVRotate = DwgHelper.GetRotateText(rotation).StartsWith("NV");
            return isHRotate || isVRotate || isPVRotate || isUVRotate;
        }
        #endregion

        /// <summary>
        /// 新增外部参照: 必须执行锁定操作
        /// </summary>
        /// <param name="dwgfilepath"></param>
        /// <param name="reffilepaths"></param>
        /// <param name="insertPoints"></param>
        /// <param name="insertScales"></param>
        /// <param name="insertLayer"></param>
        /// <returns></returns>
        public static List<ObjectId> AttachExternalReferences(string dwgfilepath, List<string> reffilepaths,
            List<double[]> insertPoints, List<double> insertScales, string insertLayer)
        {
            object dwg_locker = DwgLocker.GetGlobalLocker(dwgfilepath);
            lock (dwg_locker)
            {
                bool is_outer = false;
                List<ObjectId> ret = new List<ObjectId>();
                Database destDb = null;
                try
                {
                    using (DwgLocker dwgLocker = new DwgLocker(dwgfilepath))
                    {
                        // GetDatabase is called with true, as in InsertBlocks, since the drawing
                        // is changed and saved.
                        destDb = DwgHelper.GetDatabase(dwgfilepath, out is_outer, true);
                        using (DwgTransaction trans = new DwgTransaction(destDb, dwgLocker))
                        {
                            try
                            {
                                // The list overload does the attaching inside this transaction;
                                // the commit sits in finally so it runs even when one attach
                                // throws.
                                ret = AttachExternalReferences(destDb, trans, reffilepaths, insertPoints, insertScales, insertLayer);
                            }
                            finally
                            {
                                trans.Commit();
                            }
                        }
                        // A database opened from file is saved back to the same path, because
                        // otherwise the new references would be lost; it is disposed in finally, also
                        // after an error.
                        if (is_outer && destDb != null)
                        {
                            DwgHelper.SaveAs(destDb, dwgfilepath);
                        }
                        return ret;
                    }
                }
                finally
                {
                    if (is_outer && destDb != null)
                    {
                        destDb.Dispose();
                    }
                }
            }
        }
        public static List<ObjectId> AttachExternalReferences(Database db, DwgTransaction trans, List<string> reffilepaths,
            List<double[]> insertPoints, List<double> insertScales, string insertLayer)
        {
            List<ObjectId> pvv_ret = new List<ObjectId>();

            //插入的空间
            BlockTableRecord curSpace = GetCurrModelSpaceBlock(trans, db, OpenMode.ForWrite);
            // The three lists are parallel and read at the same index, so insertPoints and
            // insertScales need an entry for each path.
            for (int i = 0; i < reffilepaths.Count; i++)
            {
                //创建xref块定义
                ObjectId blockDefId = db.AttachXref(reffilepaths[i], Path.GetFileNameWithoutExtension(reffilepaths[i]));

                //创建xref图块
                BlockReference insertRef = new BlockReference(Point3d.Origin, blockDefId);

                insertRef.Position = new Point3d(insertPoints[i]);
                // The single scale value is applied uniformly to X, Y and Z.
                insertRef.ScaleFactors = new Scale3d(insertScales[i], insertScales[i], insertScales[i]);
                // A null or empty layer leaves the reference on its default layer.
                if (!string.IsNullOrEmpty(insertLayer))
                {
                    insertRef.Layer = insertLayer;
                }

                curSpace.AppendEntity(insertRef);
                trans.AddNewlyCreatedDBObject(insertRef, true);
                // The id is valid here because the reference was appended to the space just above.
                pvv_ret.Add(insertRef.Id);
            }
            return pvv_ret;
        }
        public static ObjectId AttachExternalReference(string dwgfilepath, string reffilepath, double[] insertPoint, double insertScale, string insertLayer)
        {
            // Wraps the list version with one entry and returns its single id.
            List<string> reffilepaths = new List<string>();
            reffilepaths.Add(reffilepath);

            List<double[]> insertPoints = new List<double[]>();
            insertPoints.Add(insertPoint);

            List<double> insertScales = new List<double>();
            insertScales.Add(insertScale);

            List<ObjectId> oids = AttachExternalReferences(dwgfilepath, reffilepaths, insertPoints, insertScales, insertLayer);
            return oids[0];
        }
        public static ObjectId AttachExternalReference(Database db, DwgTransaction trans, string reffilepath, double[] insertPoint, double insertScale, string insertLayer)
        {
            // Same wrapping for a caller that already holds the database and transaction.
            List<string> reffilepaths = new List<string>();
            reffilepaths.Add(reffilepath);

            List<double[]> insertPoints = new List<double[]>();
            insertPoints.Add(insertPoint);

            List<double> insertScales = new List<double>();
            insertScales.Add(insertScale);

            List<ObjectId> oids = AttachExternalReferences(db, trans, reffilepaths, insertPoints, insertScales, insertLayer);
            return oids[0];
        }

        /// <summary>
        /// 选择有问题的图块实体
        /// </summary>
        public static bool SelectReplaceBlockObjectIds(string dwgfile, ref List<ObjectId> blockObjectIds)
        {
            string selectMessage = "\n 选择有问题的图块实体(框):";
            string selectMessage2 = "\n 选择有问题的图块实体(点):";

            Document doc = DwgHelper.GetArxDocument(dwgfile);
            if (doc == null)
            {
                return false;
            }

            // Picks single entities up to 100 times, alternating the two prompts, and stops at the
            // first non-OK result; it returns true whenever the document exists, even if nothing
            // was picked.
            for (int i = 0; i < 100; i++)
            {
                PromptEntityResult prEntRes = doc.Editor.GetEntity(new PromptEntityOptions(i % 2 == 0 ? selectMessage : selectMessage2));
                if (prEntRes.Status == PromptStatus.OK && prEntRes.ObjectId != ObjectId.Null)
                {
                    // Picked ids are appended to the caller's list, so an entity picked twice
                    // appears twice.
                    blockObjectIds.Add(prEntRes.ObjectId);
                }
                else
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取需要替代的插入点列表(不采用删除整个图层，会导致引用这个层的图层报错; 采用第三方引用关系表锁定)
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="ids_remove2"></param>
        public static List<double[]> GetReplaceInsertPoints(string dwgFilePath, ref List<long> ids_remove2)
        {
            List<double[]> insertPoints = new List<double[]>();

            Document doc = DwgHelper.GetArxDocument(dwgFilePath);
            if (doc == null)
            {
                return insertPoints;
            }

            //删除的图元集合
            List<ObjectId> ids_remove = null;
            try
            {
                //获取图框的 删除范围
                List<ObjectId> selIds = new List<ObjectId>();
                // Fewer than two picks ends the method with an empty list and leaves ids_remove2
                // as the caller passed it.
                if (!SelectReplaceBlockObjectIds(dwgFilePath, ref selIds) || selIds.Count <= 1)
                {
                    return insertPoints;
                }

                ids_remove = new List<ObjectId>();
                // ids_remove2 is replaced with a new list only once enough picks were made.
                ids_remove2 = new List<long>();

                object dwg_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
                lock (dwg_locker)
                {
                    using (DwgLocker dwgLocker = new DwgLocker(doc))
                    {
                        using (DwgTransaction trans = new DwgTransaction(doc.Database, dwgLocker))
                        {
                            try
                            {
                                List<Entity> selEntities = new List<Entity>();
                                foreach (ObjectId objId in selIds)
                                {
                                    Entity entity = trans.GetObject(objId, OpenMode.ForRead, false) as Entity;
                                    if (entity != null)
                                    {
                                        selEntities.Add(entity);
                                    }
                                }

                                //选择1. 被其他选中实体包含的实体
                                List<Entity> includeEntities = new List<Entity>();
                                List<ObjectId> includeObjIds = new List<ObjectId>();

                                foreach (Entity entity in selEntities)
                                {
                                    // An entity counts as included when its extents lie inside
                                    // another picked entity's extents, tested by
                                    // DwgHelper.ContainsExtents.
                                    if (EntityIncludeEntities(selEntities, entity))
                                    {
                                        includeObjIds.Add(entity.Id);
                                        includeEntities.Add(entity);
                                    }
                                }

                                //选择2. 不被包含的实体 (框内所有实体都要)
                                List<Entity> noincludeEntities = new List<Entity>();
                                List<ObjectId> noincludeObjIds = new List<ObjectId>();
                                foreach (Entity entity in selEntities)
                                {
                                    if (!includeEntities.Contains(entity))  //加入 所有其他的实体 选中
                                    {
                                        noincludeObjIds.Add(entity.Id);
                                        noincludeEntities.Add(entity);
                                    }
                                }

                                List<ObjectId> containPointObjIds = new List<ObjectId>();

                                double x_min = double.MaxValue;
                                double y_min = double.MaxValue;
                                double x_max = double.MinValue;
                                double y_max = double.MinValue;

                                // Each outer entity's box is zoomed to and crossing-selected,
                                // because editor selection only sees what is on screen; the union
                                // of these boxes is kept for the final zoom.
                                foreach (Entity entity in noincludeEntities)
                                {
                                    Extents3d exts = DwgHelper.GetExtents3d(entity);
                                    x_min = Math.Min(x_min, exts.MinPoint.X);
                                    y_min = Math.Min(y_min, exts.MinPoint.Y);
                                    x_max = Math.Max(x_max, exts.MaxPoint.X);
                                    y_max = Math.Max(y_max, exts.MaxPoint.Y);

                                    CadUtility.ZoomWindow(exts.MinPoint.ToArray(), exts.MaxPoint.ToArray());

                                    PromptSelectionResult selectionRes = doc.Editor.SelectCrossingWindow(exts.MinPoint, exts.MaxPoint);
                                    if (selectionRes.Status == PromptStatus.OK && selectionRes.Value != null)
                                    {
                                        ids_remove.AddRange(selectionRes.Value.GetObjectIds());

                                        //框内被包含的实体区域不删除
                                        foreach (Polyline includeLine in GetEntityIncludeEntities(selEntities, entity).OfType<Polyline>())
                                        {
                                            Point3dCollection pcl = GetPoint3dCollection(includeLine);
                                            PromptSelectionResult selectionRes2 = doc.Editor.SelectCrossingPolygon(pcl);
                                            if (selectionRes2.Status == PromptStatus.OK && selectionRes2.Value != null)
                                            {
                                                containPointObjIds.AddRange(selectionRes2.Value.GetObjectIds());
                                            }
                                        }
                                    }
                                }

                                // List.Remove takes out one occurrence per call, so an id selected
                                // twice by overlapping outer boxes but spared once stays in
                                // ids_remove.
                                foreach (ObjectId id in containPointObjIds)
                                {
                                    ids_remove.Remove(id);
                                }

                                // When nothing is left to remove, no insert points are produced
                                // even though frames were picked.
                                if (ids_remove.Count == 0)
                                {
                                    return insertPoints;
                                }

                                foreach (Entity entity in noincludeEntities)
                                {
                                    // One insert point per outer entity is produced by
                                    // GetInsertPoint.
                                    GetInsertPoint(entity, insertPoints);
                                }

                                // The picked frames themselves, inner and outer, are added to the
                                // removal list.
                                ids_remove.AddRange(includeObjIds);
                                ids_remove.AddRange(noincludeObjIds);

                                foreach (ObjectId id in ids_remove)
                                {
                                    // OldId turns the ids into numbers for the caller.
                                    ids_remove2.Add((long)id.OldId);
                                }

                                // The view ends on the union of the outer boxes: boxes
                                // (0,0)-(10,5) and (20,0)-(30,8) give (0,0)-(30,8).
                                CadUtility.ZoomWindow(new double[] { x_min, y_min, 0 }, new double[] { x_max, y_max, 0 });

                            }
                            finally
                            {
                                trans.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Log.Write(ex); return insertPoints; }

            return insertPoints;
        }

        private static Point3dCollection GetPoint3dCollection(Polyline br)
        {
            Point3dCollection pcl = new Point3dCollection();
            // The loop stops one short of NumberOfVertices, so the last vertex is not added: a
            // 5-vertex polyline gives 4 points.
            for (int i = 0; i < br.NumberOfVertices - 1; i++)
            {
                pcl.Add(br.GetPoint3dAt(i));
            }
            return pcl;
        }

        /// <summary>
        /// 实体是否被其他实体包含
        /// </summary>
        /// <param name="blockEntities"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private static bool EntityIncludeEntities(List<Entity> blockEntities, Entity entity)
        {
            Extents3d exts = DwgHelper.GetExtents3d(entity);
            foreach (Entity blockEntity in blockEntities)
            {
                Extents3d exts2 = DwgHelper.GetExtents3d(blockEntity);
                // The entity itself is skipped by reference equality; any other entity whose box
                // contains this one's makes the result true.
                if (blockEntity != entity && DwgHelper.ContainsExtents(exts2, exts))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取被该实体包含的其他实体
        /// </summary>
        /// <param name="blockEntities"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private static List<Entity> GetEntityIncludeEntities(List<Entity> blockEntities, Entity entity)
        {
            List<Entity> pvv_ret = new List<Entity>();

            Extents3d exts = DwgHelper.GetExtents3d(entity);
            foreach (Entity blockEntity in blockEntities)
            {
                Extents3d exts2 = DwgHelper.GetExtents3d(blockEntity);
                // The reverse test: collects the other entities whose boxes lie inside this
                // entity's box.
                if (blockEntity != entity && DwgHelper.ContainsExtents(exts, exts2))
                {
                    pvv_ret.Add(blockEntity);
                }
            }
            return pvv_ret;
        }

        /// <summary>
        /// 获取图块的插入点等信息
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="insertPoints"></param>
        private static void GetInsertPoint(Entity entity, List<double[]> insertPoints)
        {
            Extents3d exts = DwgHelper.GetExtents3d(entity);
            double widget = Math.Abs(exts.MaxPoint.X - exts.MinPoint.X);
            double height = Math.Abs(exts.MaxPoint.Y - exts.MinPoint.Y);
            // Each entry is {x, y, z, rotation, width, height}. Wide or square boxes give the
            // bottom-right corner with rotation 0, tall boxes the bottom-left corner with the 270°
            // value from BIMHelper.GetRotatePI; box (0,0)-(10,4) gives {10, 0, 0, 0, 10, 4}.
            if (widget >= height)
            {
                insertPoints.Add(new double[] { exts.MaxPoint.X, exts.MinPoint.Y, 0, 0, widget, height });
            }
            else
            {
                double rotate = BIMHelper.GetRotatePI(270);
                insertPoints.Add(new double[] { exts.MinPoint.X, exts.MinPoint.Y, 0, rotate, widget, height });
            }
        }

        /// <summary>
        /// 插入图块
        /// </summary>
        public static BlockReference InsertBlock(Document currDoc, string blockFile,
            double[] position, string blockName, double scale, double rotate, bool reverse)
        {
            using (DwgLocker dwgLocker = new DwgLocker(currDoc))
            {
                using (DwgTransaction trans = new DwgTransaction(currDoc.Database, dwgLocker))
                {
                    try
                    {
                        string errorMessage = null;

                        // Without a name, a GUID string is used, so each such call imports a
                        // separate definition.
                        if (string.IsNullOrEmpty(blockName))
                        {
                            blockName = Guid.NewGuid().ToString();
                        }
                        // ImportBlock runs while this method's locker and transaction are open on
                        // the document, and uses its own transaction on the source file.
                        bool ret = ImportBlock(currDoc.Database, blockFile, blockName, reverse, out errorMessage);
                        if (ret)
                        {
                            // The import and the new reference share this one transaction. A
                            // mirrored import is looked up by its name_mirror name and the
                            // reference is mirrored through its insertion point, as the jig does.
                            BlockReference bref = InsertBlock(currDoc.Database, trans, reverse ? blockName + "_mirror" : blockName, scale, rotate, position);
                            if (reverse)
                            {
                                ReverseBlock(bref, bref.Position);
                            }
                            return bref;
                        }
                        // A failed import returns null; errorMessage stays local and is not passed
                        // back.
                        return null;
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
