// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.DatabaseServices.Database): an in-memory
// drawing. It holds the block, layer and text style tables, the named objects dictionary (layouts, plot
// settings, table styles, images), the header values, transactions, and does clone/insert/wblock, xrefs,
// purge and reading/saving through the stand-in's own file format (Autodesk.AutoCAD.DrawingFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database : DisposableWrapper
    {
        internal const string LayoutDictName = "ACAD_LAYOUT";
        internal const string PlotSettingsDictName = "ACAD_PLOTSETTINGS";
        internal const string TableStyleDictName = "ACAD_TABLESTYLE";
        internal const string ImageDictName = "ACAD_IMAGE_DICT";
        internal const string ModelLayoutName = "Model";

        private static readonly HashSet<string> s_LoadingXrefs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal readonly Dictionary<long, DBObject> m_objects = new Dictionary<long, DBObject>();
        internal long m_nextHandle = 1;
        private readonly List<Transaction> m_transactions = new List<Transaction>();

        // Header (saved with the drawing).
        internal long m_blockTableId, m_layerTableId, m_textStyleTableId, m_nodId, m_clayerId, m_textstyleId;
        internal Point3d m_insbase, m_ucsorg, m_pucsorg;
        internal Vector3d m_ucsxdir = Vector3d.XAxis, m_ucsydir = Vector3d.YAxis, m_pucsxdir = Vector3d.XAxis, m_pucsydir = Vector3d.YAxis;
        internal string m_currentLayout = ModelLayoutName;

        private string m_filename = string.Empty;
        /// <summary>The DWG version code an older-format SaveAs gave the file (its first bytes); null: the current format.</summary>
        internal string m_version;

        /// <summary>Raised when objects are added, erased or changed through the stand-in (the host refreshes its listing).</summary>
        internal event EventHandler Modified;

        public Database() : this(true, false) { }

        /// <summary>
        /// The noDocument argument is ignored in this stub, so the drawing is never tied to a
        /// document. In AutoCAD, this argument controls whether the new database is associated with
        /// the current document.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefault();
        }

        #region tables and header

        public TransactionManager TransactionManager { get; private set; }

        public string Filename { get { return m_filename; } }

        public ObjectId BlockTableId { get { return new ObjectId(m_blockTableId); } }
        public ObjectId LayerTableId { get { return new ObjectId(m_layerTableId); } }
        public ObjectId TextStyleTableId { get { return new ObjectId(m_textStyleTableId); } }
        public ObjectId LayoutDictionaryId { get { return NamedObjects.GetAt(LayoutDictName); } }
        public ObjectId PlotSettingsDictionaryId { get { return NamedObjects.GetAt(PlotSettingsDictName); } }
        public ObjectId TableStyleDictionaryId { get { return NamedObjects.GetAt(TableStyleDictName); } }

        public ObjectId Clayer
        {
            get { return new ObjectId(m_clayerId); }
            set { m_clayerId = value.OldId; }
        }

        public ObjectId Textstyle
        {
            get { return new ObjectId(m_textstyleId); }
            set { m_textstyleId = value.OldId; }
        }

        /// <summary>The block of the current layout: model space, or the current paper space layout's block.</summary>
        public ObjectId CurrentSpaceId
        {
            get
            {
                var layout = FindLayout(m_currentLayout);
                return layout != null ? layout.BlockTableRecordId : ModelSpaceRecord.Id;
            }
        }

        /// <summary>True while model space is the current layout.</summary>
        public bool TileMode { get { return CurrentSpaceId == ModelSpaceRecord.Id; } }

        public Point3d Insbase { get { return m_insbase; } }
        public Point3d Ucsorg { get { return m_ucsorg; } }
        public Vector3d Ucsxdir { get { return m_ucsxdir; } }
        public Vector3d Ucsydir { get { return m_ucsydir; } }
        public Point3d Pucsorg { get { return m_pucsorg; } }
        public Vector3d Pucsxdir { get { return m_pucsxdir; } }
        public Vector3d Pucsydir { get { return m_pucsydir; } }

        /// <summary>The drawing holds no eduction-version stamp.</summary>
        public bool IsEmr { get { return false; } }

        /// <summary>
        /// In this stub, Extmin and Extmax are recomputed on every call from the geometric extents
        /// of the model space entities. In AutoCAD, they are stored header values that are updated
        /// by the host and saved with the drawing, so they can lag behind the geometry.
        /// </summary>
        public Point3d Extmin { get { return ModelExtents(true); } }
        public Point3d Extmax { get { return ModelExtents(false); } }

        private Point3d ModelExtents(bool min)
        {
            var pts = new List<Point3d>();
            foreach (var e in ModelSpaceRecord.Entities)
            {
                try { var x = e.GeometricExtents; pts.Add(x.MinPoint); pts.Add(x.MaxPoint); } catch (System.Exception) { }
            }
            if (pts.Count == 0) return min ? new Point3d(1e20, 1e20, 1e20) : new Point3d(-1e20, -1e20, -1e20);
            var ext = Extents3d.Of(pts);
            return min ? ext.MinPoint : ext.MaxPoint;
        }

        internal BlockTable BlockTable { get { return (BlockTable)DBObject.Lookup(m_blockTableId); } }
        internal LayerTable LayerTable { get { return (LayerTable)DBObject.Lookup(m_layerTableId); } }
        internal TextStyleTable TextStyleTable { get { return (TextStyleTable)DBObject.Lookup(m_textStyleTableId); } }
        internal DBDictionary NamedObjects { get { return (DBDictionary)DBObject.Lookup(m_nodId); } }

        internal IEnumerable<BlockTableRecord> BlockRecords { get { return BlockTable.Records.Cast<BlockTableRecord>(); } }

        internal BlockTableRecord ModelSpaceRecord { get { return (BlockTableRecord)BlockTable.Find(BlockTableRecord.ModelSpaceName); } }

        internal DBDictionary SubDictionary(string name)
        {
            var nod = NamedObjects;
            if (!nod.Contains(name)) nod.SetAt(name, new DBDictionary());
            return (DBDictionary)nod.GetAt(name).Target;
        }

        internal IEnumerable<Layout> Layouts
        {
            get
            {
                foreach (var entry in SubDictionary(LayoutDictName))
                {
                    var l = entry.Value.Target as Layout;
                    if (l != null) yield return l;
                }
            }
        }

        internal Layout FindLayout(string name)
        {
            return Layouts.FirstOrDefault(l => string.Equals(l.LayoutName, name, StringComparison.OrdinalIgnoreCase));
        }

        internal string CurrentLayoutName
        {
            get { return m_currentLayout; }
            set
            {
                if (FindLayout(value) == null) throw new Runtime.Exception(ErrorStatus.KeyNotFound, value);
                m_currentLayout = FindLayout(value).LayoutName;
                OnModified();
            }
        }

        private void BuildDefault()
        {
            var bt = new BlockTable();
            m_blockTableId = AddObject(bt, ObjectId.Null).OldId;
            var lt = new LayerTable();
            m_layerTableId = AddObject(lt, ObjectId.Null).OldId;
            var tt = new TextStyleTable();
            m_textStyleTableId = AddObject(tt, ObjectId.Null).OldId;
            var nod = new DBDictionary();
            m_nodId = AddObject(nod, ObjectId.Null).OldId;

            m_clayerId = lt.Add(new LayerTableRecord { Name = "0" }).OldId;
            m_textstyleId = tt.Add(new TextStyleTableRecord { Name = "Standard" }).OldId;

            var layouts = SubDictionary(LayoutDictName);
            SubDictionary(PlotSettingsDictName);
            SubDictionary(TableStyleDictName).SetAt("Standard", new TableStyle());

            var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpaceName };
            bt.Add(ms);
            var model = new Layout(true) { LayoutName = ModelLayoutName, BlockTableRecordId = ms.Id };
            layouts.SetAt(ModelLayoutName, model);
            ms.m_layoutId = model.m_id;

            var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpaceName };
            bt.Add(ps);
            var layout1 = new Layout(false) { LayoutName = "Layout1", BlockTableRecordId = ps.Id, TabOrder = 1 };
            layouts.SetAt("Layout1", layout1);
            ps.m_layoutId = layout1.m_id;
        }

        #endregion

        #region objects

        /// <summary>Adds a new object to the drawing under an owner; gives it an id and a handle.</summary>
        internal ObjectId AddObject(DBObject o, ObjectId owner)
        {
            if (o.m_id == 0) DBObject.Register(o);
            o.m_ownerId = owner.OldId;
            Attach(o);
            return o.Id;
        }

        /// <summary>Makes an object (and the objects it owns) part of this drawing.</summary>
        internal void Attach(DBObject o)
        {
            if (o.m_db == this) return;
            o.m_db = this;
            if (o.m_handle == 0 || m_objects.ContainsKey(o.m_handle)) o.m_handle = m_nextHandle++;
            else m_nextHandle = Math.Max(m_nextHandle, o.m_handle + 1);
            m_objects[o.m_handle] = o;
            foreach (var cid in o.OwnedIds.ToList())
            {
                var c = DBObject.Lookup(cid);
                if (c != null && c.m_db == null)
                {
                    c.m_ownerId = o.m_id;
                    Attach(c);
                }
            }
            OnModified();
        }

        /// <summary>Takes an object (and what it owns) out of the drawing and out of its owner.</summary>
        internal void RemoveObject(DBObject o)
        {
            foreach (var cid in o.OwnedIds.ToList())
            {
                var c = DBObject.Lookup(cid);
                if (c != null && c.m_db == this) RemoveObject(c);
            }
            var owner = DBObject.Lookup(o.m_ownerId);
            if (owner != null) Forget(owner, o.m_id);
            m_objects.Remove(o.m_handle);
            o.m_db = null;
            DBObject.Unregister(o);
            OnModified();
        }

        private static void Forget(DBObject owner, long id)
        {
            if (owner.m_extDictId == id) owner.m_extDictId = 0;
            var btr = owner as BlockTableRecord;
            if (btr != null) btr.m_entities.Remove(id);
            var table = owner as SymbolTable;
            if (table != null) table.m_records.Remove(id);
            var dict = owner as DBDictionary;
            if (dict != null) { var key = dict.KeyOf(id); if (key != null) dict.m_entries.Remove(key); }
            var br = owner as BlockReference;
            if (br != null) br.m_attributes.Remove(id);
        }

        internal IEnumerable<DBObject> Objects { get { return m_objects.Values.ToList(); } }

        internal void OnModified()
        {
            var h = Modified;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>
        /// In this stub, createIfNotFound and reserved are ignored, and an unknown handle always
        /// throws UnknownHandle. In AutoCAD, passing createIfNotFound as true returns a new id for
        /// the handle instead of throwing.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int reserved)
        {
            DBObject o;
            if (m_objects.TryGetValue(objHandle.Value, out o)) return o.Id;
            throw new Runtime.Exception(ErrorStatus.UnknownHandle, objHandle.ToString());
        }

        internal Transaction BeginTransaction()
        {
            var t = new Transaction(this);
            m_transactions.Add(t);
            return t;
        }

        internal void EndTransaction(Transaction t) { m_transactions.Remove(t); }

        #endregion

        #region files

        /// <summary>Reads a drawing saved by the stand-in; a file it cannot read (e.g. a real .dwg) gives an empty drawing.</summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            // The fileSharing, allowCPConversion and password arguments are ignored in this stub.
            // A file that does not parse gives a default drawing, whereas AutoCAD throws on a file
            // it cannot read as a drawing.
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
            Clear();
            if (!DrawingFile.Read(this, fileName))
            {
                Clear();
                BuildDefault();
            }
            m_filename = Path.GetFullPath(fileName);
            ResolveXrefs(false, false);
        }

        internal void ReadTemplate(string fileName)
        {
            if (File.Exists(fileName))
            {
                Clear();
                if (!DrawingFile.Read(this, fileName)) { Clear(); BuildDefault(); }
            }
        }

        private void Clear()
        {
            foreach (var o in m_objects.Values.ToList()) { o.m_db = null; DBObject.Unregister(o); }
            m_objects.Clear();
            m_nextHandle = 1;
            m_currentLayout = ModelLayoutName;
        }

        /// <summary>A disposed drawing lets go of its objects.</summary>
        internal override void OnDispose() { Clear(); }

        /// <summary>The file is read completely when opened, so there is nothing left to read.</summary>
        public bool CloseInput(bool closeFile) { return true; }

        /// <summary>
        /// This stub writes its own format, not DWG. The version only records its enum name in
        /// m_version, and no down-conversion of content is done.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            string full = Path.GetFullPath(fileName);
            string dir = Path.GetDirectoryName(full);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            m_version = version == DwgVersion.Current ? null : version.ToString();
            DrawingFile.Write(this, full);
            m_filename = full;
        }

        internal void SetFilename(string fileName) { m_filename = fileName; }

        #endregion

        #region clone, insert, wblock

        /// <summary>
        /// This stub ignores deferTranslation and always translates ids at once in Finish. A
        /// duplicate symbol record is only redefined for Replace. Every other cloning mode,
        /// including MangleName (which in AutoCAD makes a renamed copy), maps onto the existing
        /// record as Ignore does.
        /// </summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // Called on the source drawing, as the host does (or on the destination): the clones go to the owner's drawing.
            var owner = id.Target;
            if (owner == null || owner.m_db == null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "owner is not in a drawing");
            var cloner = new Cloner(owner.m_db);
            var links = new List<Action>();
            foreach (ObjectId sid in identifiers)
            {
                var src = sid.Target;
                if (src == null || src.IsErased) continue;
                var table = owner as SymbolTable;
                var rec = src as SymbolTableRecord;
                if (table != null && rec != null)
                {
                    var existing = table.Find(rec.Name);
                    if (existing != null && existing != rec)
                    {
                        if (cloning == DuplicateRecordCloning.Replace) cloner.Replace(rec, existing);
                        cloner.Map(rec, existing);
                        mapping.Add(rec, existing, cloning == DuplicateRecordCloning.Replace);
                        continue;
                    }
                }
                var clone = cloner.CloneTree(src);
                mapping.Add(src, clone, true);
                if (owner is BlockTableRecord && clone is Entity) links.Add(() => ((BlockTableRecord)owner).AppendEntity((Entity)clone));
                else if (table != null && clone is SymbolTableRecord) links.Add(() => table.Add((SymbolTableRecord)clone));
                else if (owner is DBDictionary)
                {
                    var srcDict = DBObject.Lookup(src.m_ownerId) as DBDictionary;
                    string key = srcDict == null ? null : srcDict.KeyOf(src.m_id);
                    links.Add(() => ((DBDictionary)owner).SetAt(key ?? ("*A" + clone.m_id), clone));
                }
            }
            cloner.Finish();
            foreach (var l in links) l();
            owner.m_db.OnModified();
        }

        /// <summary>A new drawing holding copies of the given entities, with Insbase at basePoint.</summary>
        public Database Wblock(ObjectIdCollection outObjIds, Point3d basePoint)
        {
            var db = new Database(true, true);
            db.WblockCloneObjects(outObjIds, db.ModelSpaceRecord.Id, new IdMapping(), DuplicateRecordCloning.Ignore, false);
            db.m_insbase = basePoint;
            return db;
        }

        /// <summary>Defines (or redefines) block blockName from the source drawing's model space.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // The preserveSourceDatabase argument is ignored in this stub. The source drawing is
            // only read and is never consumed, as AutoCAD may do when false is passed.
            var bt = BlockTable;
            var btr = bt.Find(blockName) as BlockTableRecord;
            if (btr == null)
            {
                btr = new BlockTableRecord { Name = blockName };
                bt.Add(btr);
            }
            else
            {
                foreach (var e in btr.Entities.ToList()) RemoveObject(e);
            }
            btr.m_origin = dataBase.m_insbase;
            var cloner = new Cloner(this);
            var clones = dataBase.ModelSpaceRecord.Entities.Select(e => (Entity)cloner.CloneTree(e)).ToList();
            cloner.Finish();
            foreach (var c in clones) btr.AppendEntity(c);
            return btr.Id;
        }

        /// <summary>Copies the source drawing's model space into this one's, transformed.</summary>
        public void Insert(Matrix3d transform, Database fromDatabase, bool preserveSourceDatabase)
        {
            var cloner = new Cloner(this);
            var clones = fromDatabase.ModelSpaceRecord.Entities.Select(e => (Entity)cloner.CloneTree(e)).ToList();
            cloner.Finish();
            var ms = ModelSpaceRecord;
            foreach (var c in clones)
            {
                c.TransformBy(transform);
                ms.AppendEntity(c);
            }
        }

        /// <summary>Keeps in the collection only the objects nothing uses (that could be deleted).</summary>
        public void Purge(ObjectIdCollection ids)
        {
            var usedLayers = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "0" };
            var usedIds = new HashSet<long> { m_clayerId, m_textstyleId };
            var clayer = DBObject.Lookup(m_clayerId) as LayerTableRecord;
            if (clayer != null) usedLayers.Add(clayer.Name);
            foreach (var o in m_objects.Values)
            {
                if (o.IsErased) continue;
                var e = o as Entity;
                if (e != null) usedLayers.Add(e.m_layer);
                foreach (var r in o.ReferencedIds) usedIds.Add(r);
            }
            foreach (var id in ids.ToList())
            {
                var o = id.Target;
                bool used = o == null
                    || usedIds.Contains(id.OldId)
                    || (o is LayerTableRecord && usedLayers.Contains(((LayerTableRecord)o).Name))
                    || (o is BlockTableRecord && ((BlockTableRecord)o).IsLayout);
                if (used) ids.Remove(id);
            }
        }

        #endregion

        #region xrefs

        public ObjectId AttachXref(string fileName, string blockName)
        {
            var btr = new BlockTableRecord { Name = blockName, m_isXref = true, m_pathName = fileName ?? string.Empty };
            BlockTable.Add(btr);
            LoadXref(btr);
            return btr.Id;
        }

        public void DetachXref(ObjectId xrefId)
        {
            var btr = xrefId.Target as BlockTableRecord;
            if (btr == null || !btr.m_isXref) throw new Runtime.Exception(ErrorStatus.InvalidInput, "not an xref");
            foreach (ObjectId rid in btr.GetBlockReferenceIds(true, false))
            {
                var r = rid.Target;
                if (r != null) RemoveObject(r);
            }
            btr.m_xrefDb = null;
            RemoveObject(btr);
        }

        /// <summary>Makes xref blocks ordinary blocks holding copies of the xref drawings' model space.</summary>
        public void BindXrefs(ObjectIdCollection xrefIds, bool insertBind)
        {
            // The insertBind argument is ignored in this stub, so binding never renames the xref's
            // symbols. In AutoCAD, passing false gives bound layers and blocks names prefixed with
            // the xref name. Here, only the xref's model space entities are copied into the block.
            foreach (ObjectId id in xrefIds)
            {
                var btr = id.Target as BlockTableRecord;
                if (btr == null || !btr.m_isXref) continue;
                if (btr.m_xrefDb == null) LoadXref(btr);
                if (btr.m_xrefDb != null)
                {
                    var cloner = new Cloner(this);
                    var clones = btr.m_xrefDb.ModelSpaceRecord.Entities.Select(e => (Entity)cloner.CloneTree(e)).ToList();
                    cloner.Finish();
                    foreach (var c in clones) btr.AppendEntity(c);
                }
                btr.m_isXref = false;
                btr.m_isOverlay = false;
                btr.m_pathName = string.Empty;
                btr.m_xrefStatus = XrefStatus.NotAnXref;
                btr.m_xrefDb = null;
            }
            OnModified();
        }

        public void ReloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds)
            {
                var btr = id.Target as BlockTableRecord;
                if (btr != null && btr.m_isXref) LoadXref(btr);
            }
        }

        public void UnloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds)
            {
                var btr = id.Target as BlockTableRecord;
                if (btr == null || !btr.m_isXref) continue;
                btr.m_xrefDb = null;
                btr.m_xrefStatus = XrefStatus.Unloaded;
            }
            OnModified();
        }

        /// <summary>
        /// The useThreadEngine argument is ignored in this stub, and loading is always synchronous.
        /// </summary>
        public void ResolveXrefs(bool useThreadEngine, bool doNewOnly)
        {
            foreach (var btr in BlockRecords.ToList())
            {
                if (!btr.m_isXref || btr.m_xrefStatus == XrefStatus.Unloaded) continue;
                if (doNewOnly && btr.m_xrefDb != null) continue;
                LoadXref(btr);
            }
        }

        /// <summary>The xref file: the path as given, or the file of that name beside this drawing.</summary>
        internal string FindXrefFile(string pathName)
        {
            if (string.IsNullOrEmpty(pathName)) return null;
            string p = pathName.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(p)) return Path.GetFullPath(p);
            if (!string.IsNullOrEmpty(m_filename))
            {
                string dir = Path.GetDirectoryName(m_filename) ?? string.Empty;
                string q = Path.Combine(dir, p);
                if (File.Exists(q)) return Path.GetFullPath(q);
                q = Path.Combine(dir, Path.GetFileName(p));
                if (File.Exists(q)) return q;
            }
            return null;
        }

        private void LoadXref(BlockTableRecord btr)
        {
            string file = FindXrefFile(btr.m_pathName);
            if (file == null)
            {
                btr.m_xrefDb = null;
                btr.m_xrefStatus = XrefStatus.FileNotFound;
                return;
            }
            lock (s_LoadingXrefs)
            {
                if (!s_LoadingXrefs.Add(file)) { btr.m_xrefStatus = XrefStatus.Unresolved; return; }
            }
            try
            {
                var db = new Database(false, true);
                db.ReadDwgFile(file, FileShare.Read, true, null);
                btr.m_xrefDb = db;
                btr.m_xrefStatus = XrefStatus.Resolved;
            }
            catch (System.Exception)
            {
                btr.m_xrefDb = null;
                btr.m_xrefStatus = XrefStatus.Unresolved;
            }
            finally
            {
                lock (s_LoadingXrefs) s_LoadingXrefs.Remove(file);
            }
            OnModified();
        }

        /// <summary>
        /// The includeGhosts argument is ignored in this stub. Nesting is followed at most nine
        /// levels deep by AddXrefNodes.
        /// </summary>
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            var nodes = new List<XrefGraphNode>
            {
                new XrefGraphNode(Path.GetFileNameWithoutExtension(m_filename), ObjectId.Null, false, XrefStatus.NotAnXref)
            };
            AddXrefNodes(this, nodes, false, 0);
            return new XrefGraph(nodes);
        }

        private static void AddXrefNodes(Database db, List<XrefGraphNode> nodes, bool nested, int depth)
        {
            if (depth > 8) return;
            foreach (var btr in db.BlockRecords)
            {
                if (!btr.m_isXref) continue;
                nodes.Add(new XrefGraphNode(btr.Name, btr.Id, nested, btr.XrefStatus));
                if (btr.m_xrefDb != null) AddXrefNodes(btr.m_xrefDb, nodes, true, depth + 1);
            }
        }

        #endregion

        /// <summary>
        /// Deep copies objects into a drawing. Owned objects are copied with their owner; symbol records
        /// and image definitions that copies point at are found by name in the target drawing or copied too.
        /// </summary>
        internal class Cloner
        {
            private readonly Database m_dest;
            private readonly Dictionary<long, long> m_map = new Dictionary<long, long>();
            private readonly List<DBObject> m_clones = new List<DBObject>();
            private readonly List<Tuple<Entity, Database>> m_entities = new List<Tuple<Entity, Database>>();

            public Cloner(Database dest) { m_dest = dest; }

            public void Map(DBObject src, DBObject target) { m_map[src.m_id] = target.m_id; }

            public DBObject CloneTree(DBObject src)
            {
                var c = src.CloneObject();
                DBObject.Register(c);
                m_map[src.m_id] = c.m_id;
                m_clones.Add(c);
                var e = c as Entity;
                if (e != null && src.m_db != null && src.m_db != m_dest) m_entities.Add(Tuple.Create(e, src.m_db));
                foreach (var cid in src.OwnedIds.ToList())
                {
                    var child = DBObject.Lookup(cid);
                    if (child == null || child.IsErased) continue;
                    var cc = CloneTree(child);
                    cc.m_ownerId = c.m_id;
                }
                return c;
            }

            /// <summary>Redefines an existing record from another one (block contents, layer settings).</summary>
            public void Replace(SymbolTableRecord src, SymbolTableRecord existing)
            {
                var sb = src as BlockTableRecord;
                var eb = existing as BlockTableRecord;
                if (sb != null && eb != null)
                {
                    foreach (var e in eb.Entities.ToList()) m_dest.RemoveObject(e);
                    var clones = sb.Entities.Select(e => (Entity)CloneTree(e)).ToList();
                    m_pending.Add(() => { foreach (var c in clones) eb.AppendEntity(c); });
                    return;
                }
                var sl = src as LayerTableRecord;
                var el = existing as LayerTableRecord;
                if (sl != null && el != null)
                {
                    el.m_colorIndex = sl.m_colorIndex; el.m_rgb = sl.m_rgb; el.m_off = sl.m_off;
                    el.m_frozen = sl.m_frozen; el.m_locked = sl.m_locked; el.m_plottable = sl.m_plottable;
                }
            }

            private readonly List<Action> m_pending = new List<Action>();

            private long Owned(long id)
            {
                long mapped;
                return m_map.TryGetValue(id, out mapped) ? mapped : 0;
            }

            private long Translate(long id)
            {
                if (id == 0) return 0;
                long mapped;
                if (m_map.TryGetValue(id, out mapped)) return mapped;
                var o = DBObject.Lookup(id);
                if (o == null) return 0;
                if (o.m_db == m_dest || o.m_db == null) return id;
                var rec = o as SymbolTableRecord;
                if (rec != null)
                {
                    SymbolTable table = rec is BlockTableRecord ? (SymbolTable)m_dest.BlockTable
                        : rec is LayerTableRecord ? (SymbolTable)m_dest.LayerTable
                        : rec is TextStyleTableRecord ? m_dest.TextStyleTable : null;
                    if (table == null) return 0;
                    var existing = table.Find(rec.Name);
                    if (existing != null) { m_map[id] = existing.m_id; return existing.m_id; }
                    var c = (SymbolTableRecord)CloneTree(rec);
                    m_pending.Add(() => table.Add(c));
                    return c.m_id;
                }
                var def = o as RasterImageDef;
                if (def != null)
                {
                    var srcDict = DBObject.Lookup(def.m_ownerId) as DBDictionary;
                    string key = (srcDict == null ? null : srcDict.KeyOf(def.m_id)) ?? Path.GetFileNameWithoutExtension(def.SourceFileName);
                    var images = m_dest.SubDictionary(ImageDictName);
                    if (images.Contains(key)) { var ex = images.GetAt(key); m_map[id] = ex.OldId; return ex.OldId; }
                    var c = CloneTree(def);
                    m_pending.Add(() => images.SetAt(key, c));
                    return c.m_id;
                }
                return 0;
            }

            /// <summary>Points the copies at copies, adds records they need, and makes them part of the target drawing.</summary>
            public void Finish()
            {
                for (int i = 0; i < m_clones.Count; i++)
                {
                    var c = m_clones[i];
                    c.RemapIds(Translate, Owned);
                }
                foreach (var t in m_entities)
                {
                    var layers = m_dest.LayerTable;
                    if (layers.Has(t.Item1.m_layer)) continue;
                    var src = t.Item2.LayerTable.Find(t.Item1.m_layer);
                    if (src != null) layers.Add((LayerTableRecord)CopyRecord(src));
                    else layers.Add(new LayerTableRecord { Name = t.Item1.m_layer });
                }
                foreach (var p in m_pending) p();
                m_pending.Clear();
            }

            private static DBObject CopyRecord(DBObject src)
            {
                var c = src.CloneObject();
                return c;
            }
        }
    }
}
