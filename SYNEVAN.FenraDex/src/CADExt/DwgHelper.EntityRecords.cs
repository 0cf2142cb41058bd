/*
 * Adapts many callback shapes onto one traversal that hands each database object to an
 * AfterGetEntityRecord delegate together with the transaction, block table, owning block table
 * record, space name and a CancelEventArgs. Each public overload wraps its caller's callback in a
 * lambda that picks out or builds the values that caller wants, then forwards to a lower overload,
 * so every overload ends up in the same walk. Overloads that take no transaction pass null for it,
 * and IterateEntityIds passes null for the file path. Stopping early works by setting Cancel on
 * the shared CancelEventArgs, except in the batching overload, which stops only its own delivery
 * loop.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        /// <summary>
        /// The same CancelEventArgs instance is how a handler asks the traversal to stop, as the
        /// Func-based overloads do by setting Cancel.
        /// </summary>
        public delegate void AfterGetEntityRecord(DwgTransaction trans, BlockTable bt, BlockTableRecord br, DBObject dbObject, string spaceName, CancelEventArgs e);

        /// <summary>
        /// 遍历事务所属图纸的全部实体
        /// </summary>
        public static void IterateEntityIds(DwgTransaction trans, AfterGetEntityRecord afterGetEntityRecord)
        {
            // The database comes from the transaction itself and the file path is null, so this
            // walks only the drawing already open in that transaction, read-only.
            GetEntityRecords(null, trans.Database, trans, OpenMode.ForRead, afterGetEntityRecord);
        }

        /// <summary>
        /// 遍历实体，回调参数为 {实体, 实体范围, 实体ID}
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, System.Action<object[]> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, trans, openMode, (t, bt, br, dbObj, spn, e) =>
            {
                // The bounds slot may be null for non-entities or for entities whose extents
                // cannot be computed, because GetEntityBounds swallows those cases.
                afterGet(new object[] { dbObj, GetEntityBounds(dbObj), dbObj.ObjectId });
            });
        }

        public static void GetEntityRecords(string dwgFilePath, Database db, OpenMode openMode, bool modelSpaceOnly, System.Action<object[]> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, null, openMode, modelSpaceOnly, (t, bt, br, dbObj, spn, e) =>
            {
                afterGet(new object[] { dbObj, GetEntityBounds(dbObj), dbObj.ObjectId });
            });
        }

        /// <summary>
        /// 遍历实体，回调参数为 (块表记录ID, 实体ID, 实体)，回调返回true时停止
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, System.Func<ObjectId, ObjectId, Entity, bool> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, (t, bt, br, dbObj, spn, e) =>
            {
                Entity ent = dbObj as Entity;
                // Non-entity objects are skipped without calling afterGet; a true return sets
                // Cancel so the traversal is asked to stop after this entity.
                if (ent != null && afterGet(br.ObjectId, ent.ObjectId, ent))
                {
                    e.Cancel = true;
                }
            });
        }

        /// <summary>
        /// Forwards with a null transaction, selecting the Func&lt;ObjectId, ObjectId, Entity,
        /// bool&gt; overload so the stop-on-true rule still applies.
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, OpenMode openMode, bool modelSpaceOnly, System.Func<ObjectId, ObjectId, Entity, bool> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, null, openMode, modelSpaceOnly, afterGet);
        }

        /// <summary>
        /// 遍历实体，回调参数为 (对象, 实体, 无, 实体图层)
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, System.Action<DBObject, Entity, System.Data.DataTable, string> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, (t, bt, br, dbObj, spn, e) =>
            {
                Entity ent = dbObj as Entity;
                // Called for every object, not only entities: for a non-entity both the Entity and
                // layer arguments are null, and the DataTable argument is null in every case.
                afterGet(dbObj, ent, null, ent != null ? ent.Layer : null);
            });
        }

        /// <summary>
        /// 遍历实体，回调参数为 (实体ID, 实体)
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, bool searchSubBlock, System.Action<ObjectId, Entity> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, searchSubBlock, (t, bt, br, dbObj, spn, e) =>
            {
                Entity ent = dbObj as Entity;
                if (ent != null)
                {
                    // Non-entity objects never reach afterGet here, unlike the EntityRecord
                    // overload that follows.
                    afterGet(ent.ObjectId, ent);
                }
            });
        }

        /// <summary>
        /// 遍历实体，回调参数为 (实体记录, 事务)
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, bool searchSubBlock, System.Func<EntityService.EntityRecord, DwgTransaction, object> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, searchSubBlock, (t, bt, br, dbObj, spn, e) =>
            {
                // Every object, entity or not, is wrapped with its space name; the value afterGet
                // returns is discarded, so it cannot stop the walk.
                afterGet(new EntityService.EntityRecord(dbObj, spn), t);
            });
        }

        /// <summary>
        /// Shortcut that searches all spaces without descending into sub-blocks, by passing false
        /// for both flags.
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, System.Func<EntityService.EntityRecord, DwgTransaction, object> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, trans, openMode, false, false, afterGet);
        }

        /// <summary>
        /// 遍历实体，回调参数为 (事务, 块表记录, 布局名, 实体记录, 实体)
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, OpenMode openMode, bool modelSpaceOnly, System.Action<object, object, string, EntityService.EntityRecord, Entity> afterGet)
        {
            GetEntityRecords(dwgFilePath, db, null, openMode, modelSpaceOnly, (t, bt, br, dbObj, spn, e) =>
            {
                Entity ent = dbObj as Entity;
                if (ent != null)
                {
                    // The transaction argument is whatever the traversal supplies, since this
                    // overload itself passes null for it.
                    afterGet(t, br, spn, new EntityService.EntityRecord(dbObj, spn), ent);
                }
            });
        }

        /// <summary>
        /// 遍历实体，回调参数为 (文件, 数据库, 事务, 打开方式, 实体记录, 文档, 布局名)
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, System.Action<string, Database, DwgTransaction, OpenMode, EntityService.EntityRecord, Autodesk.AutoCAD.ApplicationServices.Document, string> afterGet)
        {
            // The document is looked up once, before traversal, and the same instance is given to
            // every callback.
            Autodesk.AutoCAD.ApplicationServices.Document doc = GetArxDocument(dwgFilePath);
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, (t, bt, br, dbObj, spn, e) =>
            {
                afterGet(dwgFilePath, db, t, openMode, new EntityService.EntityRecord(dbObj, spn), doc, spn);
            });
        }

        /// <summary>
        /// 按块表记录分批遍历实体，回调参数为 (数据库, 块表记录, 句柄->实体)，回调返回false时停止
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, System.Func<Database, BlockTableRecord, System.Collections.Generic.Dictionary<long, Entity>, bool> afterGet)
        {
            // The list keeps block table records in the order their first entity was met, so
            // batches are delivered in encounter order.
            var records = new System.Collections.Generic.List<BlockTableRecord>();
            var batches = new System.Collections.Generic.Dictionary<ObjectId, System.Collections.Generic.Dictionary<long, Entity>>();
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, (t, bt, br, dbObj, spn, e) =>
            {
                Entity ent = dbObj as Entity;
                if (ent == null)
                {
                    return;
                }
                if (!batches.ContainsKey(br.ObjectId))
                {
                    records.Add(br);
                    batches[br.ObjectId] = new System.Collections.Generic.Dictionary<long, Entity>();
                }
                // Entities are keyed by handle value, so two entities with the same handle in one
                // record would leave only the later one.
                batches[br.ObjectId][ent.Handle.Value] = ent;
            });
            // Delivery starts only after the whole traversal has finished, so returning false
            // skips the remaining batches but does not shorten the walk. For example, entities A
            // and B in model space and C in a block give batches {A, B} then {C}; false on the
            // first means {C} is never delivered.
            foreach (BlockTableRecord br in records)
            {
                if (!afterGet(db, br, batches[br.ObjectId]))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null both for non-entity objects and when GetExtents3d throws, so a bad entity
        /// yields a null bounds slot instead of aborting the enclosing traversal.
        /// </summary>
        private static Extents3d? GetEntityBounds(DBObject dbObj)
        {
            Entity ent = dbObj as Entity;
            if (ent == null)
            {
                return null;
            }
            try
            {
                return GetExtents3d(ent);
            }
            catch
            {
                return null;
            }
        }
    }
}
