// Stand-in for the CAD host's COM types (Autodesk.AutoCAD.Interop and Autodesk.AutoCAD.Interop.Common): the
// interfaces the plug-in calls. The stand-in's objects behind them are in InteropObjects.cs.
using System.Collections;

namespace Autodesk.AutoCAD.Interop.Common
{
    /// <summary>
    /// Only a few weights are listed here, while AutoCAD's ACAD_LWEIGHT also has the other standard
    /// weights from acLnWt005 up to acLnWt211.
    /// </summary>
    public enum ACAD_LWEIGHT
    {
        acLnWtByLayer = -1,
        acLnWtByBlock = -2,
        acLnWtByLwDefault = -3,
        acLnWt000 = 0,
        acLnWt025 = 25,
        acLnWt050 = 50
    }

    public enum AcColor
    {
        acByBlock = 0,
        acRed = 1,
        acYellow = 2,
        acGreen = 3,
        acCyan = 4,
        acBlue = 5,
        acMagenta = 6,
        acWhite = 7,
        acByLayer = 256
    }

    public enum AcCoordinateSystem
    {
        acWorld = 0,
        acUCS = 1,
        acDisplayDCS = 2,
        acPaperSpaceDCS = 3,
        acOCS = 4
    }

    public interface IAcadObject
    {
        /// <summary>The handle as hex text.</summary>
        string Handle { get; }

        /// <summary>The object's id (ObjectId.OldId).</summary>
        long ObjectID { get; }
    }

    public interface IAcadEntity : IAcadObject
    {
        int EntityType { get; }
        string Layer { get; set; }
        ACAD_LWEIGHT Lineweight { get; set; }
        void GetBoundingBox(out object MinPoint, out object MaxPoint);
    }

    public interface AcadEntity : IAcadEntity { }

    public interface AcadText : AcadEntity
    {
        string TextString { get; set; }
    }

    public interface AcadMText : AcadEntity
    {
        string TextString { get; set; }
    }

    public interface AcadBlockReference : AcadEntity
    {
        object InsertionPoint { get; set; }
        string Name { get; }
        double Rotation { get; set; }
        double XScaleFactor { get; set; }
    }

    public interface AcadExternalReference : AcadBlockReference
    {
        string Path { get; set; }
    }

    public interface AcadRasterImage : AcadEntity
    {
        double ImageHeight { get; set; }
        double ImageWidth { get; set; }
        double Rotation { get; set; }
    }

    public interface AcadLayer : IAcadObject
    {
        string Name { get; }
        bool LayerOn { get; set; }
        bool Lock { get; set; }
        AcColor color { get; set; }
    }

    public interface AcadLayers : IEnumerable
    {
        AcadLayer Add(string Name);
    }

    public interface IAcadBlock : IAcadObject
    {
        AcadLayout Layout { get; }
        AcadRasterImage AddRaster(string imageFileName, object InsertionPoint, double ScaleFactor, double RotationAngle);
        AcadExternalReference AttachExternalReference(string PathName, string Name, object InsertionPoint, double Xscale, double Yscale, double Zscale, double Rotation, bool bOverlay, object Password = null);
        AcadBlockReference InsertBlock(object InsertionPoint, string Name, double Xscale, double Yscale, double Zscale, double Rotation, object Password = null);
    }

    public interface AcadBlock : IAcadBlock { }

    public interface AcadPlotConfiguration : IAcadObject
    {
        string Name { get; }
        string ConfigName { get; set; }
        object GetCanonicalMediaNames();
        string GetLocaleMediaName(string Name);
        object GetPlotDeviceNames();
        object GetPlotStyleTableNames();
        void RefreshPlotDeviceInfo();
    }

    public interface AcadLayout : AcadPlotConfiguration
    {
        AcadBlock Block { get; }
    }

    /// <summary>
    /// Only enumeration is declared in this stub, while AutoCAD's Layouts collection also has
    /// Count, Item and Add.
    /// </summary>
    public interface AcadLayouts : IEnumerable
    {
    }

    public interface IAcadDatabase
    {
        AcadLayers Layers { get; }
        AcadLayouts Layouts { get; }
    }
}

namespace Autodesk.AutoCAD.Interop
{
    using Autodesk.AutoCAD.Interop.Common;

    /// <summary>
    /// AutoCAD's AcSelect also has the polygon modes acSelectionSetWindowPolygon and
    /// acSelectionSetCrossingPolygon, which this stub does not declare.
    /// </summary>
    public enum AcSelect
    {
        acSelectionSetWindow = 0,
        acSelectionSetCrossing = 1,
        acSelectionSetFence = 2,
        acSelectionSetPrevious = 3,
        acSelectionSetLast = 4,
        acSelectionSetAll = 5
    }

    public enum AcToolbarDockStatus
    {
        acToolbarDockTop = 0,
        acToolbarDockBottom = 1,
        acToolbarDockLeft = 2,
        acToolbarDockRight = 3,
        acToolbarFloating = 4
    }

    public interface AcadState
    {
        bool IsQuiescent { get; }
    }

    public delegate void _DAcadApplicationEvents_BeginQuitEventHandler(ref bool Cancel);

    public interface AcadApplication
    {
        /// <summary>Raised when the host is about to quit; a handler setting Cancel keeps it running.</summary>
        event _DAcadApplicationEvents_BeginQuitEventHandler BeginQuit;

        string Caption { get; }
        string FullName { get; }
        string Path { get; }
        AcadDocument ActiveDocument { get; set; }
        AcadDocuments Documents { get; }
        AcadMenuBar MenuBar { get; }
        AcadMenuGroups MenuGroups { get; }
        string Version { get; }
        AcadState GetAcadState();
        void ZoomAll();
        void ZoomExtents();
        void ZoomWindow(object LowerLeft, object UpperRight);
    }

    public interface AcadDocument : IAcadDatabase
    {
        AcadLayer ActiveLayer { get; set; }
        AcadLayout ActiveLayout { get; set; }
        string FullName { get; }
        bool ReadOnly { get; }
        AcadSelectionSets SelectionSets { get; }
        AcadUtility Utility { get; }
        void Activate();
        void Close(object SaveChanges = null, object FileName = null);
        object GetVariable(string Name);
        void Save();
        void SaveAs(string FullFileName, object SaveAsType = null, object vSecurityParams = null);
        void SendCommand(string Command);
    }

    public interface AcadDocuments : IEnumerable
    {
        int Count { get; }
        AcadDocument Add(object Template = null);
        AcadDocument Open(string Name, object ReadOnly = null, object Password = null);
    }

    public interface AcadUtility
    {
        object GetCorner(object Point, object Prompt = null);
        void GetEntity(out object Object, out object PickedPoint, object Prompt = null);
        object GetPoint(object Point = null, object Prompt = null);
    }

    public interface AcadSelectionSet : IEnumerable
    {
        int Count { get; }
        void Delete();
        void Select(AcSelect Mode, object Point1 = null, object Point2 = null, object FilterType = null, object FilterData = null);
    }

    public interface AcadSelectionSets
    {
        AcadSelectionSet Add(string Name);
    }

    public interface AcadMenuBar : IEnumerable
    {
        int Count { get; }
        AcadPopupMenu Item(object Index);
    }

    public interface AcadMenuGroups
    {
        AcadMenuGroup Item(object Index);
    }

    public interface AcadMenuGroup
    {
        AcadPopupMenus Menus { get; }
        AcadToolbars Toolbars { get; }
    }

    public interface AcadPopupMenus
    {
        AcadPopupMenu Add(string MenuName);
        void RemoveMenuFromMenuBar(object Index);
    }

    public interface AcadPopupMenu : IEnumerable
    {
        int Count { get; }
        string Name { get; set; }
        bool OnMenuBar { get; }
        AcadPopupMenuItem AddMenuItem(object Index, string Label, string Macro);
        AcadPopupMenuItem AddSeparator(object Index);
        void InsertInMenuBar(object Index);
        void RemoveFromMenuBar();
    }

    public interface AcadPopupMenuItem
    {
        bool Enable { get; set; }
        int EndSubMenuLevel { get; set; }
        string Label { get; set; }
        string Macro { get; }
        AcadPopupMenu SubMenu { get; }
        void Delete();
    }

    public interface AcadToolbars : IEnumerable
    {
        AcadToolbar Add(string ToolbarName);
    }

    public interface AcadToolbar : IEnumerable
    {
        string Name { get; }
        int Count { get; }
        bool Visible { get; set; }
        AcadToolbarItem AddSeparator(object Index);
        AcadToolbarItem AddToolbarButton(object Index, string Name, string HelpString, string Macro, object FlyoutButton = null);
        void Delete();
        void Dock(AcToolbarDockStatus Side);
    }

    public interface AcadToolbarItem
    {
        string Name { get; }
        string Macro { get; }
        void Delete();
        void SetBitmaps(string SmallIconName, string LargeIconName);
    }
}
