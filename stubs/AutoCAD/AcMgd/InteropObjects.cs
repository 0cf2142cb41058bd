// Stand-in for the CAD host's COM objects (Autodesk.AutoCAD.Interop): the application, documents, layers,
// layouts, blocks and entities seen through the COM interfaces, working on the managed drawing objects; and the
// menu bar, popup menus and toolbars that the plug-in builds, which the host window shows (HostServices.MenusChanged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Interop.Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Interop
{
    internal static class ComFactory
    {
        private static ComApplication s_App;

        internal static object App() { return s_App ?? (s_App = new ComApplication()); }

        internal static object Document(Document doc) { return new ComDocument(doc); }

        internal static object Wrap(DBObject o)
        {
            if (o is MText) return new ComMText((Entity)o);
            if (o is DBText) return new ComText((Entity)o);
            if (o is BlockReference)
            {
                var btr = ((BlockReference)o).BlockTableRecord.Target as BlockTableRecord;
                return btr != null && btr.m_isXref ? new ComXref((BlockReference)o) : new ComBlockRef((BlockReference)o);
            }
            if (o is RasterImage) return new ComRaster((RasterImage)o);
            if (o is Entity) return new ComEntity((Entity)o);
            if (o is LayerTableRecord) return new ComLayer((LayerTableRecord)o);
            if (o is BlockTableRecord) return new ComBlock((BlockTableRecord)o);
            if (o is Layout) return new ComLayout((Layout)o);
            return new ComObject(o);
        }

        internal static double[] Arr(Point3d p) { return new[] { p.X, p.Y, p.Z }; }

        internal static Point3d Pt(object o)
        {
            var a = o as double[];
            if (a != null) return new Point3d(a);
            var e = o as IEnumerable;
            if (e != null) return new Point3d(e.Cast<object>().Select(x => Convert.ToDouble(x, CultureInfo.InvariantCulture)).ToArray());
            return Point3d.Origin;
        }

        internal static Document DocOf(DBObject o)
        {
            return Application.DocumentManager.Documents.FirstOrDefault(d => d.Database == o.Database);
        }

        internal static Exception Cancelled() { return new System.Runtime.InteropServices.COMException("User input is a keyword or was cancelled", unchecked((int)0x80020009)); }
    }

    internal class ComObject : IAcadObject
    {
        internal readonly DBObject m_obj;

        internal ComObject(DBObject o) { m_obj = o; }

        public string Handle { get { return m_obj.Handle.ToString(); } }

        public long ObjectID { get { return m_obj.Id.OldId; } }
    }

    internal class ComEntity : ComObject, AcadEntity
    {
        internal ComEntity(Entity e) : base(e) { }

        internal Entity Ent { get { return (Entity)m_obj; } }

        /// <summary>The COM entity kind numbers (AcEntityName).</summary>
        public int EntityType
        {
            // Kinds not tested below give 0 here, while in AutoCAD each entity kind reports its
            // own AcEntityName value.
            get
            {
                var o = m_obj;
                if (o is AttributeReference) return 6;
                if (o is BlockReference) return this is ComXref ? 42 : 7;
                if (o is Arc) return 4;
                if (o is Circle) return 8;
                if (o is Ellipse) return 16;
                if (o is Hatch) return 17;
                if (o is Line) return 19;
                if (o is MText) return 21;
                if (o is Polyline) return 24;
                if (o is RasterImage) return 26;
                if (o is DBText) return 32;
                if (o is Viewport) return 35;
                return 0;
            }
        }

        public string Layer { get { return Ent.Layer; } set { Ent.Layer = value; } }

        /// <summary>
        /// The lineweight lives only on this wrapper and starts as acLnWt000. The entity's own
        /// lineweight is neither read nor written, unlike AutoCAD, where this property reads and
        /// sets the entity's lineweight.
        /// </summary>
        public ACAD_LWEIGHT Lineweight { get; set; }

        public void GetBoundingBox(out object MinPoint, out object MaxPoint)
        {
            var x = Ent.GeometricExtents;
            MinPoint = ComFactory.Arr(x.MinPoint);
            MaxPoint = ComFactory.Arr(x.MaxPoint);
        }
    }

    internal class ComText : ComEntity, AcadText
    {
        internal ComText(Entity e) : base(e) { }

        public string TextString { get { return ((DBText)m_obj).TextString; } set { ((DBText)m_obj).TextString = value; } }
    }

    internal class ComMText : ComEntity, AcadMText
    {
        internal ComMText(Entity e) : base(e) { }

        public string TextString { get { return ((MText)m_obj).Contents; } set { ((MText)m_obj).Contents = value; } }
    }

    internal class ComBlockRef : ComEntity, AcadBlockReference
    {
        internal ComBlockRef(BlockReference b) : base(b) { }

        private BlockReference Br { get { return (BlockReference)m_obj; } }

        public object InsertionPoint { get { return ComFactory.Arr(Br.Position); } set { Br.Position = ComFactory.Pt(value); } }
        public string Name { get { return Br.Name; } }
        public double Rotation { get { return Br.Rotation; } set { Br.Rotation = value; } }

        public double XScaleFactor
        {
            get { return Br.ScaleFactors.X; }
            set { Br.ScaleFactors = new Scale3d(value, Br.ScaleFactors.Y, Br.ScaleFactors.Z); }
        }
    }

    internal class ComXref : ComBlockRef, AcadExternalReference
    {
        internal ComXref(BlockReference b) : base(b) { }

        private BlockTableRecord Btr { get { return (BlockTableRecord)((BlockReference)m_obj).BlockTableRecord.Target; } }

        public string Path { get { return Btr.PathName; } set { Btr.PathName = value; } }
    }

    internal class ComRaster : ComEntity, AcadRasterImage
    {
        internal ComRaster(RasterImage r) : base(r) { }

        private RasterImage Img { get { return (RasterImage)m_obj; } }

        public double ImageWidth
        {
            get { return Img.m_u.Length; }
            set { double l = Img.m_u.Length; Img.m_u = l == 0 ? new Vector3d(value, 0, 0) : Img.m_u * (value / l); }
        }

        public double ImageHeight
        {
            get { return Img.m_v.Length; }
            set { double l = Img.m_v.Length; Img.m_v = l == 0 ? new Vector3d(0, value, 0) : Img.m_v * (value / l); }
        }

        public double Rotation
        {
            get { return Math.Atan2(Img.m_u.Y, Img.m_u.X); }
            set
            {
                double w = ImageWidth, h = ImageHeight;
                Img.m_u = new Vector3d(w * Math.Cos(value), w * Math.Sin(value), 0);
                Img.m_v = new Vector3d(-h * Math.Sin(value), h * Math.Cos(value), 0);
            }
        }
    }

    internal class ComLayer : ComObject, AcadLayer
    {
        internal ComLayer(LayerTableRecord l) : base(l) { }

        private LayerTableRecord L { get { return (LayerTableRecord)m_obj; } }

        public string Name { get { return L.Name; } }
        public bool LayerOn { get { return !L.IsOff; } set { L.IsOff = !value; } }
        public bool Lock { get { return L.IsLocked; } set { L.IsLocked = value; } }

        public AcColor color
        {
            get { return (AcColor)L.m_colorIndex; }
            set { L.Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)value); }
        }
    }

    internal class ComLayers : AcadLayers
    {
        private readonly Database m_db;

        internal ComLayers(Database db) { m_db = db; }

        public AcadLayer Add(string Name)
        {
            var lt = m_db.LayerTable;
            var r = lt.Find(Name) as LayerTableRecord;
            if (r == null)
            {
                r = new LayerTableRecord { Name = Name };
                lt.Add(r);
            }
            return (AcadLayer)r.AcadObject;
        }

        public IEnumerator GetEnumerator() { return m_db.LayerTable.Records.Select(r => r.AcadObject).ToList().GetEnumerator(); }
    }

    internal class ComBlock : ComObject, AcadBlock
    {
        internal ComBlock(BlockTableRecord b) : base(b) { }

        private BlockTableRecord B { get { return (BlockTableRecord)m_obj; } }

        public AcadLayout Layout
        {
            get { var l = B.LayoutId.Target as Layout; return l == null ? null : (AcadLayout)l.AcadObject; }
        }

        public AcadRasterImage AddRaster(string imageFileName, object InsertionPoint, double ScaleFactor, double RotationAngle)
        {
            var db = B.Database;
            var images = db.SubDictionary(Database.ImageDictName);
            string key = System.IO.Path.GetFileNameWithoutExtension(imageFileName);
            RasterImageDef def = images.Contains(key) ? images.GetAt(key).Target as RasterImageDef : null;
            if (def == null)
            {
                def = new RasterImageDef { SourceFileName = imageFileName };
                images.SetAt(key, def);
                def.Load();
            }
            double w = ScaleFactor, h = ScaleFactor;
            try
            {
                using (var bmp = System.Drawing.Image.FromFile(def.ActiveFileName)) h = ScaleFactor * bmp.Height / Math.Max(1, bmp.Width);
            }
            catch (Exception) { }
            var img = new RasterImage { ImageDefId = def.Id, m_origin = ComFactory.Pt(InsertionPoint), m_u = new Vector3d(w, 0, 0), m_v = new Vector3d(0, h, 0) };
            B.AppendEntity(img);
            var com = (ComRaster)img.AcadObject;
            com.Rotation = RotationAngle;
            return com;
        }

        public AcadExternalReference AttachExternalReference(string PathName, string Name, object InsertionPoint, double Xscale, double Yscale, double Zscale, double Rotation, bool bOverlay, object Password = null)
        {
            var db = B.Database;
            var existing = db.BlockTable.Find(Name) as BlockTableRecord;
            ObjectId btrId = existing != null ? existing.Id : db.AttachXref(PathName, Name);
            var xb = (BlockTableRecord)btrId.Target;
            xb.m_isOverlay = bOverlay;
            var br = new BlockReference(ComFactory.Pt(InsertionPoint), btrId) { ScaleFactors = new Scale3d(Xscale, Yscale, Zscale), Rotation = Rotation };
            B.AppendEntity(br);
            return (AcadExternalReference)br.AcadObject;
        }

        /// <summary>Name is a block of the drawing, or a drawing file that is defined as a block first.</summary>
        public AcadBlockReference InsertBlock(object InsertionPoint, string Name, double Xscale, double Yscale, double Zscale, double Rotation, object Password = null)
        {
            var db = B.Database;
            string blockName = Name;
            if (File.Exists(Name))
            {
                blockName = SymbolUtilityServices.GetSymbolNameFromPathName(Name, "dwg");
                var src = new Database(false, true);
                src.ReadDwgFile(Name, FileShare.Read, true, null);
                db.Insert(blockName, src, false);
            }
            var btr = db.BlockTable.Find(blockName);
            if (btr == null) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, blockName);
            var br = new BlockReference(ComFactory.Pt(InsertionPoint), btr.Id) { ScaleFactors = new Scale3d(Xscale, Yscale, Zscale), Rotation = Rotation };
            B.AppendEntity(br);
            return (AcadBlockReference)br.AcadObject;
        }
    }

    internal class ComLayout : ComObject, AcadLayout
    {
        internal ComLayout(Layout l) : base(l) { }

        private Layout L { get { return (Layout)m_obj; } }

        public string Name { get { return L.LayoutName; } }

        public string ConfigName
        {
            get { return L.PlotConfigurationName; }
            set { PlotSettingsValidator.Current.SetPlotConfigurationName(L, value, null); }
        }

        public AcadBlock Block { get { return (AcadBlock)L.BlockTableRecordId.Target.AcadObject; } }

        public object GetCanonicalMediaNames() { return PlotDevices.Media(L.PlotConfigurationName); }

        public string GetLocaleMediaName(string Name) { return PlotDevices.LocaleName(Name); }

        public object GetPlotDeviceNames() { return PlotDevices.Devices.ToArray(); }

        public object GetPlotStyleTableNames() { return PlotDevices.StyleSheets.ToArray(); }

        /// <summary>
        /// Does nothing in this stub, whereas AutoCAD re-reads the plot device's information here.
        /// </summary>
        public void RefreshPlotDeviceInfo() { }
    }

    internal class ComLayouts : AcadLayouts
    {
        private readonly Database m_db;

        internal ComLayouts(Database db) { m_db = db; }

        public IEnumerator GetEnumerator() { return m_db.Layouts.OrderBy(l => l.TabOrder).Select(l => l.AcadObject).ToList().GetEnumerator(); }
    }

    internal class ComSelectionSet : AcadSelectionSet
    {
        private readonly Document m_doc;
        private readonly List<object> m_items = new List<object>();

        internal ComSelectionSet(Document doc) { m_doc = doc; }

        public int Count { get { return m_items.Count; } }

        /// <summary>
        /// Only empties the list. AutoCAD's Delete also removes the set from the document's
        /// SelectionSets.
        /// </summary>
        public void Delete() { m_items.Clear(); }

        /// <summary>
        /// FilterType and FilterData are ignored, unlike AutoCAD, which keeps only objects that
        /// pass the filter. Fence mode is handled as a crossing window of the two points, and
        /// Previous and Last both take the implied selection. Window mode keeps a crossing result
        /// only when its extents lie inside the two points in X and Y.
        /// </summary>
        public void Select(AcSelect Mode, object Point1 = null, object Point2 = null, object FilterType = null, object FilterData = null)
        {
            PromptSelectionResult r;
            if (Mode == AcSelect.acSelectionSetAll) r = m_doc.Editor.SelectAll();
            else if (Mode == AcSelect.acSelectionSetPrevious || Mode == AcSelect.acSelectionSetLast) r = m_doc.Editor.SelectImplied();
            else r = m_doc.Editor.SelectCrossingWindow(ComFactory.Pt(Point1), ComFactory.Pt(Point2));
            if (r.Value == null) return;
            foreach (var id in r.Value.GetObjectIds())
            {
                if (Mode == AcSelect.acSelectionSetWindow)
                {
                    var x = ((Entity)id.Target).GeometricExtents;
                    var w = new Extents3d(ComFactory.Pt(Point1), ComFactory.Pt(Point2));
                    if (x.MinPoint.X < w.MinPoint.X || x.MinPoint.Y < w.MinPoint.Y || x.MaxPoint.X > w.MaxPoint.X || x.MaxPoint.Y > w.MaxPoint.Y) continue;
                }
                m_items.Add(id.Target.AcadObject);
            }
        }

        public IEnumerator GetEnumerator() { return m_items.ToList().GetEnumerator(); }
    }

    internal class ComSelectionSets : AcadSelectionSets
    {
        private readonly Document m_doc;

        internal ComSelectionSets(Document doc) { m_doc = doc; }

        /// <summary>
        /// The name is ignored and the set is not kept, so adding the same name twice succeeds
        /// here. AutoCAD raises an error for a selection set name already in the collection.
        /// </summary>
        public AcadSelectionSet Add(string Name) { return new ComSelectionSet(m_doc); }
    }

    internal class ComUtility : AcadUtility
    {
        private readonly Document m_doc;

        internal ComUtility(Document doc) { m_doc = doc; }

        private double[] Point(object prompt)
        {
            var r = m_doc.Editor.AskPoint(prompt as string ?? "Point: ");
            if (r.Status != PromptStatus.OK) throw ComFactory.Cancelled();
            return ComFactory.Arr(r.Value);
        }

        /// <summary>
        /// The base Point is ignored by both methods. AutoCAD uses it to draw a rubber-band line
        /// for GetPoint or a rectangle for GetCorner.
        /// </summary>
        public object GetCorner(object Point, object Prompt = null) { return this.Point(Prompt); }

        public object GetPoint(object Point = null, object Prompt = null) { return this.Point(Prompt); }

        public void GetEntity(out object Object, out object PickedPoint, object Prompt = null)
        {
            var r = m_doc.Editor.GetEntity(new PromptEntityOptions(Prompt as string ?? "Select object: "));
            if (r.Status != PromptStatus.OK) throw ComFactory.Cancelled();
            var e = (Entity)r.ObjectId.Target;
            Object = e.AcadObject;
            var x = e.GeometricExtents;
            // The lower-left corner of the entity's extents stands in for the picked point, where
            // AutoCAD returns the point the user actually picked.
            PickedPoint = ComFactory.Arr(x.MinPoint);
        }
    }

    internal class ComDocument : AcadDocument
    {
        private readonly Document m_doc;

        internal ComDocument(Document doc) { m_doc = doc; }

        private Database Db { get { return m_doc.Database; } }

        public AcadLayers Layers { get { return new ComLayers(Db); } }

        public AcadLayouts Layouts { get { return new ComLayouts(Db); } }

        public AcadLayer ActiveLayer
        {
            get { return (AcadLayer)Db.Clayer.Target.AcadObject; }
            set { Db.Clayer = new ObjectId(value.ObjectID); }
        }

        public AcadLayout ActiveLayout
        {
            get { return (AcadLayout)Db.FindLayout(Db.CurrentLayoutName).AcadObject; }
            set { Db.CurrentLayoutName = ((Layout)new ObjectId(value.ObjectID).Target).LayoutName; }
        }

        public string FullName { get { return m_doc.Name; } }

        public bool ReadOnly { get { return m_doc.IsReadOnly; } }

        public AcadSelectionSets SelectionSets { get { return new ComSelectionSets(m_doc); } }

        public AcadUtility Utility { get { return new ComUtility(m_doc); } }

        public void Activate() { Application.DocumentManager.MdiActiveDocument = m_doc; }

        public void Close(object SaveChanges = null, object FileName = null)
        {
            bool save = SaveChanges is bool && (bool)SaveChanges;
            Application.DocumentManager.Close(m_doc, save, FileName as string);
        }

        public object GetVariable(string Name)
        {
            // DBMOD gives only 1 or 0 here. AutoCAD's DBMOD is a bit code whose value tells which
            // kinds of change were made.
            if (string.Equals(Name, "DBMOD", StringComparison.OrdinalIgnoreCase)) return (short)(m_doc.IsModified ? 1 : 0);
            return Application.GetSystemVariable(Name);
        }

        public void Save() { m_doc.Save(null); }

        /// <summary>
        /// SaveAsType is ignored and the file is written the same way as Save, while AutoCAD saves
        /// in the requested format.
        /// </summary>
        public void SaveAs(string FullFileName, object SaveAsType = null, object vSecurityParams = null) { m_doc.Save(FullFileName); }

        public void SendCommand(string Command) { CommandLine.Execute(m_doc, Command); }

        public override bool Equals(object obj) { var o = obj as ComDocument; return o != null && o.m_doc == m_doc; }

        public override int GetHashCode() { return m_doc.GetHashCode(); }
    }

    internal class ComDocuments : AcadDocuments
    {
        public int Count { get { return Application.DocumentManager.Count; } }

        public AcadDocument Add(object Template = null)
        {
            return (AcadDocument)Application.DocumentManager.New(Template as string).AcadDocument;
        }

        public AcadDocument Open(string Name, object ReadOnly = null, object Password = null)
        {
            return (AcadDocument)Application.DocumentManager.Open(Name, ReadOnly is bool && (bool)ReadOnly).AcadDocument;
        }

        public IEnumerator GetEnumerator()
        {
            return Application.DocumentManager.Documents.Select(d => d.AcadDocument).ToList().GetEnumerator();
        }
    }

    internal class ComState : AcadState
    {
        public bool IsQuiescent { get { return !CommandLine.IsBusy; } }
    }

    public class ComApplication : AcadApplication
    {
        internal readonly ComMenuGroup m_group = new ComMenuGroup();

        public AcadDocument ActiveDocument
        {
            get { var d = Application.DocumentManager.MdiActiveDocument; return d == null ? null : (AcadDocument)d.AcadDocument; }
            set { value.Activate(); }
        }

        public AcadDocuments Documents { get { return new ComDocuments(); } }

        public event _DAcadApplicationEvents_BeginQuitEventHandler BeginQuit;

        /// <summary>Asks the BeginQuit handlers; false when one cancelled.</summary>
        internal bool RaiseBeginQuit()
        {
            bool cancel = false;
            var h = BeginQuit;
            if (h != null) h(ref cancel);
            return !cancel;
        }

        public string Caption { get { return HostServices.MainForm == null ? string.Empty : HostServices.MainForm.Text; } }

        public string FullName { get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acad.exe"); } }

        public string Path { get { return System.IO.Path.GetDirectoryName(FullName) ?? string.Empty; } }

        public AcadMenuBar MenuBar { get { return m_group.Bar; } }

        public AcadMenuGroups MenuGroups { get { return new ComMenuGroups(m_group); } }

        public string Version { get { return (string)Application.GetSystemVariable("ACADVER"); } }

        /// <summary>The host's options, read through dynamic (so the class and its parts are public).</summary>
        public ComPreferences Preferences { get { return new ComPreferences(); } }

        public AcadState GetAcadState() { return new ComState(); }

        /// <summary>
        /// AutoCAD's ZoomAll shows the drawing limits or extents, whichever is larger. In this stub
        /// it is the same as ZoomExtents.
        /// </summary>
        public void ZoomAll() { ZoomExtents(); }

        public void ZoomExtents()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            doc.m_viewHeight = 0;
            Application.UpdateScreen();
        }

        public void ZoomWindow(object LowerLeft, object UpperRight)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            var a = ComFactory.Pt(LowerLeft);
            var b = ComFactory.Pt(UpperRight);
            var v = new ViewTableRecord
            {
                CenterPoint = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2),
                Width = Math.Abs(b.X - a.X),
                Height = Math.Abs(b.Y - a.Y)
            };
            doc.Editor.SetCurrentView(v);
        }
    }

    /// <summary>The host's options (AcadPreferences): only its folders.</summary>
    public class ComPreferences
    {
        public ComPreferencesFiles Files { get { return new ComPreferencesFiles(); } }
    }

    /// <summary>The folders of the host's plot device (.pc3) and plot style (.ctb) files, beside acad.exe as AutoCAD keeps them (the stand-in's own devices and styles are built in).</summary>
    public class ComPreferencesFiles
    {
        public string PrinterConfigPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plotters"); } }

        public string PrinterStyleSheetPath { get { return Path.Combine(PrinterConfigPath, "Plot Styles"); } }
    }

    #region menus and toolbars

    internal class ComMenuGroups : AcadMenuGroups
    {
        private readonly ComMenuGroup m_group;

        internal ComMenuGroups(ComMenuGroup group) { m_group = group; }

        public AcadMenuGroup Item(object Index)
        {
            // Only the integer 0 finds the single group, and a name throws. AutoCAD's
            // MenuGroups.Item also accepts a menu group name.
            if (Index is int && (int)Index == 0) return m_group;
            throw new ArgumentException("no menu group " + Index);
        }
    }

    internal class ComMenuGroup : AcadMenuGroup
    {
        internal readonly ComMenuBar Bar = new ComMenuBar();
        private readonly ComPopupMenus m_menus;
        internal readonly ComToolbars m_toolbars = new ComToolbars();

        internal ComMenuGroup() { m_menus = new ComPopupMenus(Bar); }

        public AcadPopupMenus Menus { get { return m_menus; } }

        public AcadToolbars Toolbars { get { return m_toolbars; } }
    }

    internal static class MenuIndex
    {
        /// <summary>An index (number or name) as a position in a list of count items; past the end appends.</summary>
        internal static int Position(object index, int count, Func<string, int> byName)
        {
            if (index is string)
            {
                int i;
                if (int.TryParse((string)index, out i)) return Math.Max(0, Math.Min(count, i));
                int n = byName((string)index);
                return n < 0 ? count : n;
            }
            if (index == null || index is System.Reflection.Missing) return count;
            return Math.Max(0, Math.Min(count, Convert.ToInt32(index, CultureInfo.InvariantCulture)));
        }
    }

    internal class ComMenuBar : AcadMenuBar
    {
        internal readonly List<ComPopupMenu> Menus = new List<ComPopupMenu>();

        public int Count { get { return Menus.Count; } }

        public AcadPopupMenu Item(object Index)
        {
            int i = MenuIndex.Position(Index, Menus.Count, n => Menus.FindIndex(m => m.Name == n));
            if (i >= Menus.Count) throw new ArgumentException("no menu " + Index);
            return Menus[i];
        }

        public IEnumerator GetEnumerator() { return Menus.ToList().GetEnumerator(); }
    }

    internal class ComPopupMenus : AcadPopupMenus
    {
        private readonly ComMenuBar m_bar;
        private readonly List<ComPopupMenu> m_menus = new List<ComPopupMenu>();

        internal ComPopupMenus(ComMenuBar bar) { m_bar = bar; }

        public AcadPopupMenu Add(string MenuName)
        {
            var m = m_menus.FirstOrDefault(x => x.Name == MenuName);
            if (m == null) { m = new ComPopupMenu(m_bar, MenuName); m_menus.Add(m); }
            return m;
        }

        public void RemoveMenuFromMenuBar(object Index)
        {
            m_bar.Item(Index).RemoveFromMenuBar();
        }
    }

    internal class ComPopupMenu : AcadPopupMenu
    {
        private readonly ComMenuBar m_bar;
        internal readonly List<ComPopupMenuItem> Items = new List<ComPopupMenuItem>();
        private string m_name;

        internal ComPopupMenu(ComMenuBar bar, string name) { m_bar = bar; m_name = name; }

        public int Count { get { return Items.Count; } }

        public string Name { get { return m_name; } set { m_name = value; HostServices.OnMenusChanged(); } }

        public bool OnMenuBar { get { return m_bar.Menus.Contains(this); } }

        private ComPopupMenuItem Insert(object index, ComPopupMenuItem item)
        {
            Items.Insert(MenuIndex.Position(index, Items.Count, n => Items.FindIndex(x => x.Label == n)), item);
            HostServices.OnMenusChanged();
            return item;
        }

        public AcadPopupMenuItem AddMenuItem(object Index, string Label, string Macro) { return Insert(Index, new ComPopupMenuItem(this, m_bar, Label, Macro)); }

        public AcadPopupMenuItem AddSeparator(object Index) { return Insert(Index, new ComPopupMenuItem(this, m_bar, string.Empty, null)); }

        public void InsertInMenuBar(object Index)
        {
            if (OnMenuBar) return;
            m_bar.Menus.Insert(MenuIndex.Position(Index, m_bar.Menus.Count, n => m_bar.Menus.FindIndex(m => m.Name == n)), this);
            HostServices.OnMenusChanged();
        }

        public void RemoveFromMenuBar()
        {
            m_bar.Menus.Remove(this);
            HostServices.OnMenusChanged();
        }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    internal class ComPopupMenuItem : AcadPopupMenuItem
    {
        private readonly ComPopupMenu m_owner;
        private readonly ComMenuBar m_bar;
        private ComPopupMenu m_sub;
        private string m_label;
        private bool m_enable = true;

        internal ComPopupMenuItem(ComPopupMenu owner, ComMenuBar bar, string label, string macro)
        {
            m_owner = owner;
            m_bar = bar;
            m_label = label;
            Macro = macro;
        }

        public bool Enable { get { return m_enable; } set { m_enable = value; HostServices.OnMenusChanged(); } }

        public int EndSubMenuLevel { get; set; }

        public string Label { get { return m_label; } set { m_label = value; HostServices.OnMenusChanged(); } }

        public string Macro { get; private set; }

        /// <summary>The item's submenu, made when first asked for.</summary>
        public AcadPopupMenu SubMenu { get { return m_sub ?? (m_sub = new ComPopupMenu(m_bar, m_label)); } }

        internal ComPopupMenu SubMenuIfAny { get { return m_sub; } }

        public void Delete()
        {
            m_owner.Items.Remove(this);
            HostServices.OnMenusChanged();
        }
    }

    internal class ComToolbars : AcadToolbars
    {
        internal readonly List<ComToolbar> Bars = new List<ComToolbar>();

        public AcadToolbar Add(string ToolbarName)
        {
            var t = new ComToolbar(this, ToolbarName);
            Bars.Add(t);
            HostServices.OnMenusChanged();
            return t;
        }

        public IEnumerator GetEnumerator() { return Bars.ToList().GetEnumerator(); }
    }

    internal class ComToolbar : AcadToolbar
    {
        private readonly ComToolbars m_owner;
        internal readonly List<ComToolbarItem> Items = new List<ComToolbarItem>();
        private bool m_visible = true;

        internal ComToolbar(ComToolbars owner, string name) { m_owner = owner; Name = name; }

        public string Name { get; private set; }

        public int Count { get { return Items.Count; } }

        public bool Visible { get { return m_visible; } set { m_visible = value; HostServices.OnMenusChanged(); } }

        internal AcToolbarDockStatus DockStatus { get; private set; }

        private ComToolbarItem Insert(object index, ComToolbarItem item)
        {
            Items.Insert(MenuIndex.Position(index, Items.Count, n => Items.FindIndex(x => x.Name == n)), item);
            HostServices.OnMenusChanged();
            return item;
        }

        public AcadToolbarItem AddSeparator(object Index) { return Insert(Index, new ComToolbarItem(this, string.Empty, null, null)); }

        /// <summary>
        /// FlyoutButton is ignored, so every item is a plain button, while AutoCAD makes a flyout
        /// button when it is true.
        /// </summary>
        public AcadToolbarItem AddToolbarButton(object Index, string Name, string HelpString, string Macro, object FlyoutButton = null)
        {
            return Insert(Index, new ComToolbarItem(this, Name, HelpString, Macro));
        }

        public void Delete()
        {
            m_owner.Bars.Remove(this);
            HostServices.OnMenusChanged();
        }

        public void Dock(AcToolbarDockStatus Side) { DockStatus = Side; HostServices.OnMenusChanged(); }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    internal class ComToolbarItem : AcadToolbarItem
    {
        private readonly ComToolbar m_owner;

        internal ComToolbarItem(ComToolbar owner, string name, string help, string macro)
        {
            m_owner = owner;
            Name = name;
            HelpString = help;
            Macro = macro;
        }

        public string Name { get; private set; }
        public string Macro { get; private set; }
        internal string HelpString { get; private set; }
        internal string SmallIcon { get; private set; }

        public void Delete()
        {
            m_owner.Items.Remove(this);
            HostServices.OnMenusChanged();
        }

        /// <summary>
        /// LargeIconName is dropped and only the small icon name is kept, while AutoCAD stores both
        /// bitmaps.
        /// </summary>
        public void SetBitmaps(string SmallIconName, string LargeIconName)
        {
            SmallIcon = SmallIconName;
            HostServices.OnMenusChanged();
        }
    }

    #endregion
}
