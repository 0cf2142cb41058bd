// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.DatabaseServices): object ids, handles, the
// base database object, transactions and the small value/collection types around them. Every object
// added to a drawing gets a process-wide id (ObjectId.OldId) and a per-drawing handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2
    }

    public enum DuplicateRecordCloning
    {
        NotApplicable = 0,
        Ignore = 1,
        Replace = 2,
        MangleName = 4
    }

    public enum DwgVersion
    {
        AC1015 = 23,
        AC1800 = 25,
        AC1021 = 27,
        Current = 33
    }

    public struct Handle
    {
        private readonly long m_value;

        public Handle(long value) { m_value = value; }

        public long Value { get { return m_value; } }

        public override string ToString() { return m_value.ToString("X"); }
    }

    public struct ObjectId
    {
        private readonly long m_id;

        internal ObjectId(long id) { m_id = id; }

        public ObjectId(IntPtr id) { m_id = id.ToInt64(); }

        public static ObjectId Null { get { return new ObjectId(0L); } }

        public bool IsNull { get { return m_id == 0; } }

        public long OldId { get { return m_id; } }

        public IntPtr OldIdPtr { get { return new IntPtr(m_id); } }

        internal DBObject Target { get { return DBObject.Lookup(m_id); } }

        public bool IsErased
        {
            get { var o = Target; return o == null || o.IsErased; }
        }

        public Handle Handle
        {
            get { var o = Target; return o == null ? new Handle(0) : o.Handle; }
        }

        public Database Database
        {
            get { var o = Target; return o == null ? null : o.Database; }
        }

        public DBObject GetObject(OpenMode mode) { return GetObject(mode, false); }

        /// <summary>
        /// This stub opens the object directly, with no transaction, and skips the locked-layer
        /// check that Transaction.GetObject makes below. In AutoCAD, ObjectId.GetObject goes
        /// through the top transaction and throws when none is active.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            var o = Target;
            if (o == null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "null or unknown object id");
            if (o.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite) o.UpgradeOpen(); else o.DowngradeOpen();
            return o;
        }

        public static bool operator ==(ObjectId a, ObjectId b) { return a.m_id == b.m_id; }
        public static bool operator !=(ObjectId a, ObjectId b) { return a.m_id != b.m_id; }
        public override bool Equals(object obj) { return obj is ObjectId && ((ObjectId)obj).m_id == m_id; }
        public override int GetHashCode() { return m_id.GetHashCode(); }
        public override string ToString() { return "(" + m_id + ")"; }
    }

    public abstract class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }

        /// <summary>Identifies the object to native code; here the object's process-wide id.</summary>
        public virtual IntPtr UnmanagedObject { get { return IntPtr.Zero; } }

        public void Dispose()
        {
            if (IsDisposed) return;
            OnDispose();
            IsDisposed = true;
        }

        internal virtual void OnDispose() { }
    }

    /// <summary>Base of every object a drawing holds.</summary>
    public abstract class DBObject : DisposableWrapper
    {
        private static readonly Dictionary<long, DBObject> s_Objects = new Dictionary<long, DBObject>();
        private static long s_NextId = 1;

        internal long m_id;
        internal long m_handle;
        internal long m_ownerId;
        internal bool m_erased;
        internal long m_extDictId;

        [NonSerialized] internal Database m_db;
        [NonSerialized] private bool m_writeEnabled;
        [NonSerialized] private bool m_eraseToggled;
        [NonSerialized] private object m_acadObject;

        internal static DBObject Lookup(long id)
        {
            lock (s_Objects)
            {
                DBObject o;
                return s_Objects.TryGetValue(id, out o) ? o : null;
            }
        }

        internal static void Register(DBObject o)
        {
            lock (s_Objects)
            {
                o.m_id = s_NextId++;
                s_Objects[o.m_id] = o;
            }
        }

        internal static void Unregister(DBObject o)
        {
            lock (s_Objects) s_Objects.Remove(o.m_id);
        }

        public override IntPtr UnmanagedObject { get { return new IntPtr(m_id); } }

        public ObjectId Id { get { return new ObjectId(m_id); } }

        public ObjectId ObjectId { get { return new ObjectId(m_id); } }

        public Database Database { get { return m_db; } }

        public Handle Handle { get { return new Handle(m_handle); } }

        public ObjectId OwnerId { get { return new ObjectId(m_ownerId); } }

        public bool IsErased { get { return m_erased; } }

        public bool IsEraseStatusToggled { get { return m_eraseToggled; } }

        /// <summary>
        /// Fixed at false in this stub, unlike AutoCAD, where a proxy object (one whose class is
        /// not loaded) reports true.
        /// </summary>
        public bool IsAProxy { get { return false; } }

        /// <summary>Same as IsAProxy (the plug-in asks block records under this name); the stand-in has no proxies.</summary>
        public bool IsProxy { get { return IsAProxy; } }

        /// <summary>True for an xref block and for a reference that shows one.</summary>
        public virtual bool IsFromExternalReference { get { return false; } }

        public ObjectId ExtensionDictionary { get { return new ObjectId(m_extDictId); } }

        /// <summary>The COM object for this object (AcadEntity and its kinds for entities).</summary>
        public object AcadObject
        {
            get
            {
                if (m_acadObject == null) m_acadObject = Interop.ComFactory.Wrap(this);
                return m_acadObject;
            }
        }

        public void CreateExtensionDictionary()
        {
            if (m_extDictId != 0) return;
            var dict = new DBDictionary();
            if (m_db != null) m_db.AddObject(dict, Id);
            else Register(dict);
            dict.m_ownerId = m_id;
            m_extDictId = dict.m_id;
        }

        public void UpgradeOpen() { m_writeEnabled = true; }

        public void DowngradeOpen() { m_writeEnabled = false; }

        public void Erase() { Erase(true); }

        /// <summary>
        /// Nothing here checks that the object was opened for write. AutoCAD throws
        /// eNotOpenForWrite when an object opened only for read is erased or changed.
        /// </summary>
        public void Erase(bool erasing)
        {
            if (m_erased != erasing)
            {
                m_erased = erasing;
                m_eraseToggled = !m_eraseToggled;
                if (m_db != null) m_db.OnModified();
            }
        }

        internal void ResetEraseToggle() { m_eraseToggled = false; }

        /// <summary>Objects this one owns (records of a table, entities of a block, entries of a dictionary, ...).</summary>
        internal virtual IEnumerable<long> OwnedIds
        {
            get { if (m_extDictId != 0) yield return m_extDictId; }
        }

        /// <summary>Object ids this one points at without owning them (block of a reference, image definition, text style, ...).</summary>
        internal virtual IEnumerable<long> ReferencedIds { get { yield break; } }

        /// <summary>Copies the object with its own data; the copy is not in any drawing yet.</summary>
        internal virtual DBObject CloneObject()
        {
            var c = (DBObject)MemberwiseClone();
            c.m_id = 0;
            c.m_handle = 0;
            c.m_ownerId = 0;
            c.m_extDictId = 0;
            c.m_db = null;
            c.m_acadObject = null;
            c.m_eraseToggled = false;
            c.CopyLists();
            return c;
        }

        /// <summary>Gives the clone its own copies of list fields.</summary>
        internal virtual void CopyLists() { }

        /// <summary>Rewrites ids after cloning: refs for ids pointed at, owned for ids of owned objects (0 drops them).</summary>
        internal virtual void RemapIds(Func<long, long> refs, Func<long, long> owned) { m_extDictId = owned(m_extDictId); }

        internal static List<long> RemapList(List<long> ids, Func<long, long> map)
        {
            return ids.Select(map).Where(x => x != 0).ToList();
        }

        /// <summary>A one-line description for listings and plots.</summary>
        internal virtual string Describe() { return GetType().Name; }
    }

    public class DBObjectCollection : IEnumerable
    {
        private readonly List<DBObject> m_items = new List<DBObject>();

        public int Add(DBObject obj) { m_items.Add(obj); return m_items.Count - 1; }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> m_items;

        public ObjectIdCollection() { m_items = new List<ObjectId>(); }

        public ObjectIdCollection(ObjectId[] ids) { m_items = new List<ObjectId>(ids); }

        public int Count { get { return m_items.Count; } }

        public ObjectId this[int index] { get { return m_items[index]; } }

        public int Add(ObjectId id) { m_items.Add(id); return m_items.Count - 1; }

        public bool Contains(ObjectId id) { return m_items.Contains(id); }

        public void Remove(ObjectId id) { m_items.Remove(id); }

        public IEnumerator<ObjectId> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned) : this()
        {
            Key = key;
            Value = value;
            IsCloned = isCloned;
        }

        public ObjectId Key { get; private set; }
        public ObjectId Value { get; private set; }
        public bool IsCloned { get; private set; }
    }

    /// <summary>Source id to clone id, filled by WblockCloneObjects.</summary>
    public class IdMapping : DisposableWrapper, IEnumerable
    {
        internal readonly Dictionary<long, IdPair> m_pairs = new Dictionary<long, IdPair>();

        internal void Add(DBObject source, DBObject clone, bool cloned)
        {
            m_pairs[source.m_id] = new IdPair(source.Id, clone.Id, cloned);
        }

        public IEnumerator GetEnumerator() { return m_pairs.Values.GetEnumerator(); }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) : this()
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public class ResultBuffer : DisposableWrapper
    {
        private static readonly Dictionary<long, TypedValue[]> s_Buffers = new Dictionary<long, TypedValue[]>();
        private static long s_Next = 1;
        private readonly long m_key;

        public ResultBuffer(params TypedValue[] values)
        {
            lock (s_Buffers)
            {
                m_key = s_Next++;
                s_Buffers[m_key] = values;
            }
        }

        /// <summary>A key under which the values can be found again (see Values).</summary>
        public override IntPtr UnmanagedObject { get { return new IntPtr(m_key); } }

        internal static TypedValue[] Values(IntPtr key)
        {
            lock (s_Buffers)
            {
                TypedValue[] v;
                return s_Buffers.TryGetValue(key.ToInt64(), out v) ? v : new TypedValue[0];
            }
        }
    }

    /// <summary>
    /// Objects read or written through a transaction. Commit keeps the changes; Abort, or Dispose without
    /// Commit, takes the objects added during the transaction out of the drawing again.
    /// </summary>
    public class Transaction : DisposableWrapper
    {
        private readonly Database m_db;
        private readonly List<DBObject> m_opened = new List<DBObject>();
        private readonly List<DBObject> m_added = new List<DBObject>();
        private bool m_done;

        internal Transaction(Database db) { m_db = db; }

        public Database Database { get { return m_db; } }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return GetObject(id, mode, false, false); }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return GetObject(id, mode, openErased, false); }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            var o = id.Target;
            if (o == null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "null or unknown object id");
            if (o.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            var e = o as Entity;
            if (mode == OpenMode.ForWrite && !forceOpenOnLockedLayer && e != null && e.m_db != null)
            {
                var layer = e.m_db.LayerTable.Find(e.Layer) as LayerTableRecord;
                if (layer != null && layer.IsLocked) throw new Runtime.Exception(ErrorStatus.OnLockedLayer, e.Layer);
            }
            if (mode == OpenMode.ForWrite) o.UpgradeOpen(); else o.DowngradeOpen();
            if (!m_opened.Contains(o)) m_opened.Add(o);
            return o;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
            {
                if (!m_added.Contains(obj)) m_added.Add(obj);
                if (!m_opened.Contains(obj)) m_opened.Add(obj);
            }
            else
            {
                m_added.Remove(obj);
            }
        }

        public DBObjectCollection GetAllObjects()
        {
            var c = new DBObjectCollection();
            foreach (var o in m_opened) c.Add(o);
            return c;
        }

        public void Commit()
        {
            if (m_done) return;
            m_done = true;
            foreach (var o in m_opened) { o.DowngradeOpen(); o.ResetEraseToggle(); }
            m_db.EndTransaction(this);
        }

        /// <summary>
        /// Abort in this stub only removes objects added through AddNewlyCreatedDBObject and
        /// downgrades the rest. Changes made to opened objects, erasures included, stay, whereas an
        /// AutoCAD abort rolls back every change made in the transaction.
        /// </summary>
        public void Abort()
        {
            if (m_done) return;
            m_done = true;
            for (int i = m_added.Count - 1; i >= 0; i--)
            {
                if (m_added[i].Database == m_db) m_db.RemoveObject(m_added[i]);
            }
            foreach (var o in m_opened) o.DowngradeOpen();
            m_db.EndTransaction(this);
        }

        internal override void OnDispose()
        {
            if (!m_done) Abort();
        }
    }

    public class TransactionManager
    {
        private readonly Database m_db;

        internal TransactionManager(Database db) { m_db = db; }

        public Transaction StartTransaction() { return m_db.BeginTransaction(); }
    }

    public static class HostApplicationServices
    {
        /// <summary>The active drawing's database.</summary>
        public static Database WorkingDatabase
        {
            // This property is read-only in this stub and always gives the active document's
            // database (null with no document). In AutoCAD, WorkingDatabase can also be set, for
            // example to a side database, and it then differs from the active drawing.
            get
            {
                var doc = ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                return doc == null ? null : doc.Database;
            }
        }
    }

    public static class SymbolUtilityServices
    {
        /// <summary>The symbol name a file path gives: the file name without folder and extension.</summary>
        public static string GetSymbolNameFromPathName(string pathName, string extensions)
        {
            if (string.IsNullOrEmpty(pathName)) return string.Empty;
            return System.IO.Path.GetFileNameWithoutExtension(pathName.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }
    }
}
