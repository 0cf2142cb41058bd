// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.DatabaseServices): symbol tables and their
// records (blocks with model space, layouts and xrefs; layers; text styles; views), dictionaries,
// table styles, raster image definitions and the xref graph.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal List<long> m_records = new List<long>();

        internal IEnumerable<SymbolTableRecord> Records
        {
            get
            {
                foreach (var id in m_records.ToArray())
                {
                    var r = DBObject.Lookup(id) as SymbolTableRecord;
                    if (r != null && !r.IsErased) yield return r;
                }
            }
        }

        internal SymbolTableRecord Find(string name)
        {
            return Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Has(string name) { return Find(name) != null; }

        public ObjectId this[string name]
        {
            get
            {
                var r = Find(name);
                if (r == null) throw new Runtime.Exception(ErrorStatus.KeyNotFound, name);
                return r.Id;
            }
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, record.Name);
            if (record.m_id == 0) Register(record);
            record.m_ownerId = m_id;
            m_records.Add(record.m_id);
            if (m_db != null) m_db.Attach(record);
            return record.Id;
        }

        internal override IEnumerable<long> OwnedIds { get { return base.OwnedIds.Concat(m_records); } }

        internal override void CopyLists() { m_records = new List<long>(m_records); }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned)
        {
            base.RemapIds(refs, owned);
            m_records = RemapList(m_records, owned);
        }

        public IEnumerator<ObjectId> GetEnumerator() { return Records.Select(r => r.Id).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        internal string m_name = string.Empty;

        public string Name
        {
            get { return m_name; }
            set { m_name = value ?? string.Empty; if (m_db != null) m_db.OnModified(); }
        }

        /// <summary>Records that come from an xref drawing carry its name: "xref|name".</summary>
        public bool IsDependent { get { return m_name.Contains("|"); } }

        internal override string Describe() { return GetType().Name + " \"" + m_name + "\""; }
    }

    public class BlockTable : SymbolTable { }

    public enum XrefStatus
    {
        NotAnXref = 0,
        Resolved = 1,
        Unloaded = 2,
        Unreferenced = 3,
        FileNotFound = 4,
        Unresolved = 5
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpaceName = "*Model_Space";
        public const string PaperSpaceName = "*Paper_Space";

        internal List<long> m_entities = new List<long>();
        internal long m_layoutId;
        internal Point3d m_origin;
        internal string m_pathName = string.Empty;
        internal bool m_isXref;
        internal bool m_isOverlay;
        internal XrefStatus m_xrefStatus;
        [NonSerialized] internal Database m_xrefDb;

        public static string ModelSpace { get { return ModelSpaceName; } }

        public static string PaperSpace { get { return PaperSpaceName; } }

        public bool IsLayout { get { return m_layoutId != 0; } }

        public ObjectId LayoutId { get { return new ObjectId(m_layoutId); } }

        public bool IsAnonymous { get { return m_name.StartsWith("*") && !IsLayout; } }

        public bool Explodable { get { return !m_isXref; } }

        public Point3d Origin
        {
            get { return m_origin; }
            set { m_origin = value; }
        }

        public string PathName
        {
            get { return m_pathName; }
            set { m_pathName = value ?? string.Empty; if (m_db != null) m_db.OnModified(); }
        }

        public override bool IsFromExternalReference { get { return m_isXref && !m_isOverlay; } }

        public bool IsFromOverlayReference { get { return m_isXref && m_isOverlay; } }

        public XrefStatus XrefStatus { get { return m_isXref ? m_xrefStatus : XrefStatus.NotAnXref; } }

        internal IEnumerable<Entity> Entities
        {
            get
            {
                foreach (var id in m_entities.ToArray())
                {
                    var e = DBObject.Lookup(id) as Entity;
                    if (e != null && !e.IsErased) yield return e;
                }
            }
        }

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.m_id == 0) Register(entity);
            entity.m_ownerId = m_id;
            if (!m_entities.Contains(entity.m_id)) m_entities.Add(entity.m_id);
            if (m_db != null) m_db.Attach(entity);
            return entity.Id;
        }

        /// <summary>Ids of the block references that show this block (in any block of the drawing).</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            // Both flags are ignored here: every block record is scanned for references whose
            // block is exactly this one, unlike AutoCAD, where directOnly set to false also
            // returns references nested inside other blocks.
            var ids = new ObjectIdCollection();
            if (m_db == null) return ids;
            foreach (var btr in m_db.BlockRecords)
            {
                foreach (var e in btr.Entities)
                {
                    var br = e as BlockReference;
                    if (br != null && br.m_blockId == m_id) ids.Add(br.Id);
                }
            }
            return ids;
        }

        /// <summary>Anonymous blocks made from this (dynamic) block; the stand-in makes none.</summary>
        public ObjectIdCollection GetAnonymousBlockIds()
        {
            return new ObjectIdCollection();
        }

        /// <summary>The drawing an xref block shows, loaded when the xref resolved.</summary>
        public Database GetXrefDatabase(bool includeUnresolved)
        {
            // includeUnresolved is ignored here: the database kept when the xref resolved comes
            // back, or null, whatever the flag, unlike AutoCAD, which uses the flag to decide
            // about unresolved xrefs.
            return m_xrefDb;
        }

        internal override IEnumerable<long> OwnedIds { get { return base.OwnedIds.Concat(m_entities); } }

        internal override IEnumerable<long> ReferencedIds { get { if (m_layoutId != 0) yield return m_layoutId; } }

        internal override void CopyLists() { m_entities = new List<long>(m_entities); }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned)
        {
            base.RemapIds(refs, owned);
            m_entities = RemapList(m_entities, owned);
            m_layoutId = refs(m_layoutId);
        }

        public IEnumerator<ObjectId> GetEnumerator() { return Entities.Select(e => e.Id).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override string Describe()
        {
            string s = "Block \"" + m_name + "\" (" + m_entities.Count + " entities)";
            if (m_isXref) s += " xref " + m_pathName + " [" + XrefStatus + "]";
            return s;
        }
    }

    public class LayerTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        internal short m_colorIndex = 7;
        internal int m_rgb = -1;
        internal string m_description = string.Empty;
        internal bool m_frozen, m_locked, m_off;
        internal bool m_plottable = true;

        public Colors.Color Color
        {
            get
            {
                if (m_rgb >= 0) return Colors.Color.FromRgb((byte)(m_rgb >> 16), (byte)(m_rgb >> 8), (byte)m_rgb);
                return Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, m_colorIndex);
            }
            set
            {
                m_colorIndex = value.ColorIndex;
                m_rgb = value.ColorMethod == Colors.ColorMethod.ByColor ? (value.ColorValue.R << 16) | (value.ColorValue.G << 8) | value.ColorValue.B : -1;
            }
        }

        public string Description { get { return m_description; } set { m_description = value ?? string.Empty; } }
        public bool IsFrozen { get { return m_frozen; } set { m_frozen = value; } }
        public bool IsLocked { get { return m_locked; } set { m_locked = value; } }
        public bool IsOff { get { return m_off; } set { m_off = value; } }
        public bool IsPlottable { get { return m_plottable; } set { m_plottable = value; } }

        internal override string Describe()
        {
            return "Layer \"" + m_name + "\" color " + m_colorIndex + (m_off ? " off" : "") + (m_frozen ? " frozen" : "") + (m_locked ? " locked" : "");
        }
    }

    public class TextStyleTable : SymbolTable { }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        internal string m_fileName = "txt";
        internal string m_bigFontFileName = string.Empty;
        internal string m_typeFace = string.Empty;
        internal bool m_bold, m_italic;
        internal int m_charset, m_pitch;

        public string FileName { get { return m_fileName; } set { m_fileName = value ?? string.Empty; } }

        public string BigFontFileName { get { return m_bigFontFileName; } set { m_bigFontFileName = value ?? string.Empty; } }

        public FontDescriptor Font
        {
            get { return new FontDescriptor(m_typeFace, m_bold, m_italic, m_charset, m_pitch); }
            set
            {
                m_typeFace = value.TypeFace ?? string.Empty;
                m_bold = value.Bold;
                m_italic = value.Italic;
                m_charset = value.CharacterSet;
                m_pitch = value.PitchAndFamily;
            }
        }
    }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }

    /// <summary>A view: what part of the drawing the host shows.</summary>
    public class ViewTableRecord : AbstractViewTableRecord { }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) : this()
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public ObjectId Value { get; private set; }
    }

    /// <summary>Named objects in key order (keys compare without case).</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal SortedDictionary<string, long> m_entries = new SortedDictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return m_entries.Count; } }

        public bool Contains(string key) { return m_entries.ContainsKey(key); }

        public ObjectId GetAt(string key)
        {
            long id;
            if (!m_entries.TryGetValue(key, out id)) throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
            return new ObjectId(id);
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            if (value.m_id == 0) Register(value);
            long old;
            if (m_entries.TryGetValue(key, out old) && old != value.m_id)
            {
                var o = DBObject.Lookup(old);
                if (o != null && o.m_db != null) o.m_db.RemoveObject(o);
            }
            value.m_ownerId = m_id;
            m_entries[key] = value.m_id;
            if (m_db != null) m_db.Attach(value);
            return value.Id;
        }

        public DBObject this[string key]
        {
            set { SetAt(key, value); }
        }

        public ObjectId Remove(string key)
        {
            long id;
            if (!m_entries.TryGetValue(key, out id)) throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
            m_entries.Remove(key);
            return new ObjectId(id);
        }

        internal string KeyOf(long id)
        {
            foreach (var kv in m_entries) if (kv.Value == id) return kv.Key;
            return null;
        }

        internal override IEnumerable<long> OwnedIds { get { return base.OwnedIds.Concat(m_entries.Values); } }

        internal override void CopyLists() { m_entries = new SortedDictionary<string, long>(m_entries, StringComparer.OrdinalIgnoreCase); }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned)
        {
            base.RemapIds(refs, owned);
            var entries = new SortedDictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in m_entries) { long v = owned(kv.Value); if (v != 0) entries[kv.Key] = v; }
            m_entries = entries;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            return m_entries.Where(kv => { var o = DBObject.Lookup(kv.Value); return o != null && !o.IsErased; })
                .Select(kv => new DBDictionaryEntry(kv.Key, new ObjectId(kv.Value))).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override string Describe() { return "Dictionary (" + string.Join(", ", m_entries.Keys) + ")"; }
    }

    public class TableStyle : DBObject { }

    /// <summary>An image file that raster images in the drawing show.</summary>
    public class RasterImageDef : DBObject
    {
        internal string m_sourceFileName = string.Empty;
        internal bool m_loaded;

        public string SourceFileName
        {
            get { return m_sourceFileName; }
            set { m_sourceFileName = value ?? string.Empty; }
        }

        /// <summary>The file found for SourceFileName: as given, or beside the drawing.</summary>
        public string ActiveFileName
        {
            get
            {
                // Only the path as given and the drawing's own folder are tried here, while
                // AutoCAD also searches its support paths; when neither file exists, the unchanged
                // source name comes back.
                if (System.IO.File.Exists(m_sourceFileName)) return m_sourceFileName;
                if (m_db != null && !string.IsNullOrEmpty(m_db.Filename))
                {
                    string p = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(m_db.Filename) ?? "", System.IO.Path.GetFileName(m_sourceFileName));
                    if (System.IO.File.Exists(p)) return p;
                }
                return m_sourceFileName;
            }
        }

        public bool IsLoaded { get { return m_loaded; } }

        /// <summary>The drawing's image dictionary (ACAD_IMAGE_DICT), or Null when it has none.</summary>
        public static ObjectId GetImageDictionary(Database db)
        {
            var nod = db.NamedObjects;
            return nod.Contains(Database.ImageDictName) ? nod.GetAt(Database.ImageDictName) : ObjectId.Null;
        }

        /// <summary>How many raster images of the drawing show this definition.</summary>
        public int GetEntityCount(out bool locked)
        {
            locked = false;
            if (m_db == null) return 0;
            int n = 0;
            foreach (var btr in m_db.BlockRecords)
                foreach (var e in btr.Entities)
                {
                    var img = e as RasterImage;
                    if (img != null && img.m_imageDefId == m_id) n++;
                }
            return n;
        }

        /// <summary>
        /// Loading here only records whether the file exists and reads no image data, unlike
        /// AutoCAD, which loads the image; Unload likewise ignores modifyDatabase.
        /// </summary>
        public void Load() { m_loaded = System.IO.File.Exists(ActiveFileName); }

        public void Unload(bool modifyDatabase) { m_loaded = false; }

        internal override string Describe() { return "ImageDef " + m_sourceFileName + (m_loaded ? " (loaded)" : ""); }
    }

    public class XrefGraphNode
    {
        internal XrefGraphNode(string name, ObjectId btrId, bool nested, XrefStatus status)
        {
            Name = name;
            BlockTableRecordId = btrId;
            IsNested = nested;
            XrefStatus = status;
        }

        public string Name { get; private set; }
        public ObjectId BlockTableRecordId { get; private set; }
        public bool IsNested { get; private set; }
        public XrefStatus XrefStatus { get; private set; }
    }

    /// <summary>Node 0 is the host drawing, then one node per xref block (nested ones marked IsNested).</summary>
    public class XrefGraph
    {
        private readonly List<XrefGraphNode> m_nodes;

        internal XrefGraph(List<XrefGraphNode> nodes) { m_nodes = nodes; }

        public int NumNodes { get { return m_nodes.Count; } }

        public XrefGraphNode GetXrefNode(int index) { return m_nodes[index]; }
    }
}
