/*
 * Wraps an AutoCAD transaction on a drawing database so that it is committed, aborted and disposed
 * at most once, and adds drawing and data helpers that read through it. The constructor starts the
 * transaction only when a database is given. With no database, each member does nothing or returns
 * null or an empty collection. Dispose commits unless Commit or Abort already ran, so a using
 * block commits by default and Abort is the way to discard changes. The optional DwgLocker is only
 * stored and exposed; nothing here disposes it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// This transaction wrapper prevents a transaction to span accross multiple
    /// AutoCAD commands
    /// </summary>
    public class DwgTransaction : IDisposable
    {
        private Database db = null;
        private Transaction tran = null;
        private bool _bTranCommited = false;
        private bool _bTranPendDisposed = false;
        DwgLocker _docLocker = null;

        public Database Database
        {
            get { return db; }
        }

        public DwgLocker DwgLocker
        {
            get { return _docLocker; }
        }

        /// <summary>
        /// Static, so commits and disposals of different DwgTransaction instances never run at the
        /// same time.
        /// </summary>
        private static Object objDLock = new object();

        public DwgTransaction(Database database, DwgLocker docLocker)
        {
            db = database;
            _docLocker = docLocker;
            if (db != null)
            {
                tran = db.TransactionManager.StartTransaction();
            }
        }

        public DwgTransaction(Database database)
            : this(database, null)
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool autoCommit)
        {
            if (tran == null || _bTranPendDisposed)
            {
                return; // prevents the tran being disposed twice
            }

            lock (objDLock)
            {
                _bTranPendDisposed = true; // allow transaction being disposed once and only once

                // With autoCommit false the transaction is disposed without a commit, and AutoCAD
                // rolls back the changes of a transaction disposed uncommitted. After Abort the
                // commit flag is already set, so auto-commit is skipped.
                if (autoCommit)
                {
                    if (!_bTranCommited)
                    {
                        Commit();
                    }
                }

                tran.Dispose();
            }
        }

        public void Commit()
        {
            if (tran == null || _bTranCommited)
            {
                return; // prevents the transaction being commited twice
            }

            lock (objDLock)
            {
                // The flag is shared with Abort, so Abort returns early after a commit and Commit
                // returns early after an abort.
                _bTranCommited = true;
                tran.Commit();
            }
        }

        public void Abort()
        {
            // An ended transaction is skipped here, and aborting marks it ended so a later Commit
            // or auto-commit on Dispose does nothing.
            if (tran == null || _bTranCommited)
            {
                return; // prevents the transaction being aborted twice
            }

            _bTranCommited = true;
            tran.Abort();
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (tran == null)
            {
                return;
            }

            tran.AddNewlyCreatedDBObject(obj, add);
        }

        public DBObjectCollection GetAllObjects()
        {
            if (tran == null)
            {
                return new DBObjectCollection();
            }

            return tran.GetAllObjects();
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (tran == null)
            {
                return null;
            }

            return tran.GetObject(id, mode);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (tran == null)
            {
                return null;
            }

            return tran.GetObject(id, mode, openErased);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (tran == null)
            {
                return null;
            }

            return tran.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        }

        #endregion

        /// <summary>
        /// 实体是否在文档当前视图的可见范围内（没有打开的文档时视为可见）
        /// </summary>
        public bool TestEntityIsInView(Document doc, SYNEVAN.FenraDex.CADExt.EntityService.EntityRecord record)
        {
            if (doc == null)
            {
                return true;
            }
            // An id that opens to something other than an entity, or to null because there is no
            // transaction, counts as not in view.
            Entity ent = GetObject(record.Id, OpenMode.ForRead) as Entity;
            if (ent == null)
            {
                return false;
            }
            // The view rectangle is the center point plus and minus half the width and height, and
            // the entity passes when its bounding box overlaps that rectangle, edges included. For
            // example, center (100, 50), width 40 and height 20 give x from 80 to 120 and y from
            // 40 to 60, so a box from (110, 55) to (130, 70) counts as in view.
            ViewTableRecord view = doc.Editor.GetCurrentView();
            Extents3d ext = DwgHelper.GetExtents3d(ent);
            double minX = view.CenterPoint.X - view.Width / 2, maxX = view.CenterPoint.X + view.Width / 2;
            double minY = view.CenterPoint.Y - view.Height / 2, maxY = view.CenterPoint.Y + view.Height / 2;
            return ext.MaxPoint.X >= minX && ext.MinPoint.X <= maxX && ext.MaxPoint.Y >= minY && ext.MinPoint.Y <= maxY;
        }

        /// <summary>
        /// 删除对象（以写方式打开后删除）
        /// </summary>
        public void RemoveObjects(System.Collections.Generic.List<ObjectId> ids)
        {
            foreach (ObjectId id in ids)
            {
                // Passing openErased false together with the IsErased check skips objects that are
                // already erased. Erasures happen inside this transaction, so they take effect
                // only when it commits.
                DBObject obj = GetObject(id, OpenMode.ForWrite, false);
                if (obj != null && !obj.IsErased)
                {
                    obj.Erase();
                }
            }
        }

        /// <summary>
        /// 按列名建立数据表：重复的列名只建一次，SqlDbType给出其后一列的类型
        /// </summary>
        public System.Data.DataTable CreateDataTable(string tableName, params object[] columns)
        {
            System.Data.DataTable dt = new System.Data.DataTable(tableName);
            Type nextType = typeof(object);
            // A SqlDbType entry sets the type of the next column name only: NVarChar gives string
            // and any other value gives object, and the type resets to object after each name. For
            // example, ("Name", SqlDbType.NVarChar, "Layer", "Name") makes Name an object column
            // and Layer a string column, and the repeated Name is skipped. A marker placed before
            // a repeated name is lost.
            foreach (object col in columns)
            {
                if (col is System.Data.SqlDbType)
                {
                    nextType = (System.Data.SqlDbType)col == System.Data.SqlDbType.NVarChar ? typeof(string) : typeof(object);
                    continue;
                }
                string name = col as string;
                if (!dt.Columns.Contains(name))
                {
                    dt.Columns.Add(name, nextType);
                }
                nextType = typeof(object);
            }
            return dt;
        }
    }
}
