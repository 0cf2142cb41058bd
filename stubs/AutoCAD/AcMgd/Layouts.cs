// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.DatabaseServices): page setups (PlotSettings),
// layouts, the layout manager and the plot settings validator with the stand-in's plot devices and media.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PlotType
    {
        Display = 0,
        Extents = 1,
        Limits = 2,
        View = 3,
        Window = 4,
        Layout = 5
    }

    public enum PlotPaperUnit
    {
        Inches = 0,
        Millimeters = 1,
        Pixels = 2
    }

    public enum PlotRotation
    {
        Degrees000 = 0,
        Degrees090 = 1,
        Degrees180 = 2,
        Degrees270 = 3
    }

    public enum StdScaleType
    {
        ScaleToFit = 0,
        StdScale1To1 = 16
    }

    /// <summary>A plot scale: numerator paper units to denominator drawing units.</summary>
    public class CustomScale
    {
        public CustomScale(double numerator, double denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public double Numerator { get; private set; }
        public double Denominator { get; private set; }
    }

    /// <summary>A page setup: device, paper, area, scale and style of a plot.</summary>
    public class PlotSettings : DBObject
    {
        internal bool m_modelType;
        internal string m_name = string.Empty;
        internal string m_configName = PlotDevices.NoDevice;
        internal string m_mediaName = string.Empty;
        internal PlotType m_plotType = PlotType.Extents;
        internal double m_winMinX, m_winMinY, m_winMaxX, m_winMaxY;
        internal bool m_centered = true, m_standardScale = true, m_plotStyles = true;
        internal PlotRotation m_rotation;
        internal string m_styleSheet = string.Empty;
        internal PlotPaperUnit m_paperUnits = PlotPaperUnit.Millimeters;
        internal StdScaleType m_stdScaleType = StdScaleType.ScaleToFit;
        internal double m_scaleNumerator = 1, m_scaleDenominator = 1;
        internal bool m_lineweights;

        public PlotSettings(bool modelType) { m_modelType = modelType; }

        public bool ModelType { get { return m_modelType; } }

        /// <summary>The page setup's name: given when added to the page setups, else its dictionary key.</summary>
        internal string SettingsName
        {
            get
            {
                if (!string.IsNullOrEmpty(m_name)) return m_name;
                var dict = DBObject.Lookup(m_ownerId) as DBDictionary;
                return dict == null ? string.Empty : dict.KeyOf(m_id) ?? string.Empty;
            }
        }

        public string PlotConfigurationName { get { return m_configName; } }
        public string CanonicalMediaName { get { return m_mediaName; } }
        public PlotType PlotType { get { return m_plotType; } }
        public Extents2d PlotWindowArea { get { return new Extents2d(m_winMinX, m_winMinY, m_winMaxX, m_winMaxY); } }
        public bool PlotCentered { get { return m_centered; } }
        public bool UseStandardScale { get { return m_standardScale; } }
        public bool PlotPlotStyles { get { return m_plotStyles; } set { m_plotStyles = value; } }
        public PlotRotation PlotRotation { get { return m_rotation; } }
        public string CurrentStyleSheet { get { return m_styleSheet; } }
        public PlotPaperUnit PlotPaperUnits { get { return m_paperUnits; } }
        public bool PrintLineweights { get { return m_lineweights; } set { m_lineweights = value; } }

        /// <summary>Paper width and height in millimetres, from the media name.</summary>
        public Point2d PlotPaperSize { get { return PlotDevices.PaperSize(m_mediaName); } }

        public void CopyFrom(DBObject other)
        {
            var o = other as PlotSettings;
            if (o == null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "not a page setup");
            m_name = o.SettingsName;
            m_configName = o.m_configName;
            m_mediaName = o.m_mediaName;
            m_plotType = o.m_plotType;
            m_winMinX = o.m_winMinX; m_winMinY = o.m_winMinY; m_winMaxX = o.m_winMaxX; m_winMaxY = o.m_winMaxY;
            m_centered = o.m_centered;
            m_standardScale = o.m_standardScale;
            m_plotStyles = o.m_plotStyles;
            m_rotation = o.m_rotation;
            m_styleSheet = o.m_styleSheet;
            m_paperUnits = o.m_paperUnits;
            m_stdScaleType = o.m_stdScaleType;
            m_scaleNumerator = o.m_scaleNumerator;
            m_scaleDenominator = o.m_scaleDenominator;
            m_lineweights = o.m_lineweights;
        }

        /// <summary>Adds this page setup to the drawing's page setups under its name.</summary>
        public ObjectId AddToPlotSettingsDictionary(Database db)
        {
            string key = string.IsNullOrEmpty(m_name) ? "PageSetup" + (db.SubDictionary(Database.PlotSettingsDictName).Count + 1) : m_name;
            m_name = key;
            return db.SubDictionary(Database.PlotSettingsDictName).SetAt(key, this);
        }

        internal string DescribeSettings()
        {
            return string.Format(CultureInfo.InvariantCulture, "device={0} media={1} type={2} window=({3},{4})-({5},{6}) centered={7} rotation={8} styles={9} scale={10}",
                m_configName, m_mediaName, m_plotType, m_winMinX, m_winMinY, m_winMaxX, m_winMaxY, m_centered, m_rotation, m_styleSheet,
                m_standardScale ? m_stdScaleType.ToString() : m_scaleNumerator + ":" + m_scaleDenominator);
        }

        internal override string Describe() { return "PlotSettings \"" + SettingsName + "\" " + DescribeSettings(); }
    }

    public class Layout : PlotSettings
    {
        internal string m_layoutName = string.Empty;
        internal long m_btrId;
        internal int m_tabOrder;

        public Layout() : base(false) { }

        internal Layout(bool model) : base(model) { }

        public string LayoutName
        {
            get { return m_layoutName; }
            set { m_layoutName = value ?? string.Empty; }
        }

        public ObjectId BlockTableRecordId
        {
            get { return new ObjectId(m_btrId); }
            set { m_btrId = value.OldId; }
        }

        public int TabOrder { get { return m_tabOrder; } set { m_tabOrder = value; } }

        /// <summary>The extents of what the layout's block holds.</summary>
        public Extents3d Extents
        {
            get
            {
                var btr = DBObject.Lookup(m_btrId) as BlockTableRecord;
                var pts = new List<Point3d>();
                if (btr != null)
                    foreach (var e in btr.Entities) { var x = e.GeometricExtents; pts.Add(x.MinPoint); pts.Add(x.MaxPoint); }
                return pts.Count == 0 ? new Extents3d() : Extents3d.Of(pts);
            }
        }

        internal override IEnumerable<long> ReferencedIds { get { yield return m_btrId; } }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned) { base.RemapIds(refs, owned); m_btrId = refs(m_btrId); }

        internal override string Describe() { return "Layout \"" + m_layoutName + "\" " + DescribeSettings(); }
    }

    /// <summary>Works on the working database (the active drawing).</summary>
    public class LayoutManager
    {
        private static readonly LayoutManager s_Current = new LayoutManager();

        public static LayoutManager Current { get { return s_Current; } }

        private static Database Db
        {
            get
            {
                var db = HostApplicationServices.WorkingDatabase;
                if (db == null) throw new Runtime.Exception(ErrorStatus.NoDocument);
                return db;
            }
        }

        public string CurrentLayout
        {
            get { return Db.CurrentLayoutName; }
            set { Db.CurrentLayoutName = value; }
        }

        /// <summary>A new paper space layout with its own block.</summary>
        public ObjectId CreateLayout(string newName)
        {
            var db = Db;
            if (db.FindLayout(newName) != null) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, newName);
            int n = 0;
            while (db.BlockTable.Has(BlockTableRecord.PaperSpaceName + n)) n++;
            var btr = new BlockTableRecord { Name = BlockTableRecord.PaperSpaceName + n };
            db.BlockTable.Add(btr);
            var layout = new Layout { LayoutName = newName, BlockTableRecordId = btr.Id, TabOrder = db.Layouts.Count() };
            var id = db.SubDictionary(Database.LayoutDictName).SetAt(newName, layout);
            btr.m_layoutId = layout.m_id;
            return id;
        }

        public ObjectId GetLayoutId(string name)
        {
            var l = Db.FindLayout(name);
            return l == null ? ObjectId.Null : l.Id;
        }
    }

    /// <summary>Sets page setup values, checked against the stand-in's devices and media.</summary>
    public class PlotSettingsValidator
    {
        private static readonly PlotSettingsValidator s_Current = new PlotSettingsValidator();

        public static PlotSettingsValidator Current { get { return s_Current; } }

        public StringCollection GetPlotDeviceList()
        {
            var c = new StringCollection();
            // AutoCAD lists the plot configurations installed on the machine, while this stub
            // always returns the same four fixed names.
            c.AddRange(PlotDevices.Devices);
            return c;
        }

        public StringCollection GetCanonicalMediaNameList(PlotSettings plotSet)
        {
            var c = new StringCollection();
            c.AddRange(PlotDevices.Media(plotSet.m_configName));
            return c;
        }

        /// <summary>
        /// Empty in this stub; in AutoCAD this call reloads the device and media lists for the page
        /// setup, and the list and set calls depend on it.
        /// </summary>
        public void RefreshLists(PlotSettings plotSet) { }

        public StringCollection GetPlotStyleSheetList()
        {
            var c = new StringCollection();
            // AutoCAD lists the plot style tables found in its search path, while this stub always
            // returns the same two names.
            c.AddRange(PlotDevices.StyleSheets);
            return c;
        }

        /// <summary>The name shown to users: the canonical name with blanks for underscores.</summary>
        public string GetLocaleMediaName(PlotSettings plotSet, string canonicalName)
        {
            // AutoCAD takes the display name from the device's media data, while this stub only
            // swaps each underscore for a blank.
            return PlotDevices.LocaleName(canonicalName);
        }

        public void SetStdScaleType(PlotSettings plotSet, StdScaleType scaleType) { plotSet.m_stdScaleType = scaleType; }

        public void SetCustomPrintScale(PlotSettings plotSet, CustomScale scale)
        {
            plotSet.m_scaleNumerator = scale.Numerator;
            plotSet.m_scaleDenominator = scale.Denominator;
        }

        public void SetPlotConfigurationName(PlotSettings plotSet, string plotDeviceName, string mediaName)
        {
            if (!PlotDevices.Devices.Contains(plotDeviceName, StringComparer.OrdinalIgnoreCase))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "unknown plot device " + plotDeviceName);
            plotSet.m_configName = plotDeviceName;
            var media = PlotDevices.Media(plotDeviceName);
            if (!string.IsNullOrEmpty(mediaName)) SetCanonicalMediaName(plotSet, mediaName);
            else if (!media.Contains(plotSet.m_mediaName)) plotSet.m_mediaName = media.FirstOrDefault() ?? string.Empty;
        }

        public void SetCanonicalMediaName(PlotSettings plotSet, string mediaName)
        {
            if (!PlotDevices.Media(plotSet.m_configName).Contains(mediaName, StringComparer.OrdinalIgnoreCase))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "unknown media " + mediaName);
            plotSet.m_mediaName = mediaName;
        }

        public void SetPlotType(PlotSettings plotSet, PlotType plotType) { plotSet.m_plotType = plotType; }

        public void SetPlotWindowArea(PlotSettings plotSet, Extents2d area)
        {
            plotSet.m_winMinX = area.MinPoint.X; plotSet.m_winMinY = area.MinPoint.Y;
            plotSet.m_winMaxX = area.MaxPoint.X; plotSet.m_winMaxY = area.MaxPoint.Y;
        }

        public void SetPlotCentered(PlotSettings plotSet, bool isCentered) { plotSet.m_centered = isCentered; }

        public void SetPlotRotation(PlotSettings plotSet, PlotRotation rotationType) { plotSet.m_rotation = rotationType; }

        public void SetCurrentStyleSheet(PlotSettings plotSet, string styleSheetName) { plotSet.m_styleSheet = styleSheetName ?? string.Empty; }

        public void SetUseStandardScale(PlotSettings plotSet, bool useStandard) { plotSet.m_standardScale = useStandard; }

        public void SetPlotPaperUnits(PlotSettings plotSet, PlotPaperUnit units) { plotSet.m_paperUnits = units; }
    }

    /// <summary>The stand-in's plot devices, their media and style tables.</summary>
    internal static class PlotDevices
    {
        internal const string NoDevice = "None";

        internal static readonly string[] Devices = { NoDevice, "DWG To PDF.pc3", "PublishToWeb PNG.pc3", "Text Plotter.pc3" };

        internal static readonly string[] StyleSheets = { "acad.ctb", "monochrome.ctb" };

        private static readonly string[] s_Iso =
        {
            "ISO_full_bleed_A4_(297.00_x_210.00_MM)", "ISO_full_bleed_A4_(210.00_x_297.00_MM)",
            "ISO_full_bleed_A3_(420.00_x_297.00_MM)", "ISO_full_bleed_A3_(297.00_x_420.00_MM)",
            "ISO_full_bleed_A2_(594.00_x_420.00_MM)", "ISO_full_bleed_A1_(841.00_x_594.00_MM)",
            "ISO_full_bleed_A0_(1189.00_x_841.00_MM)"
        };

        internal static string[] Media(string device)
        {
            return string.Equals(device, NoDevice, StringComparison.OrdinalIgnoreCase) ? new[] { "Letter" } : s_Iso;
        }

        internal static string LocaleName(string canonical) { return (canonical ?? string.Empty).Replace('_', ' '); }

        internal static string Extension(string device)
        {
            if (device.IndexOf("PDF", StringComparison.OrdinalIgnoreCase) >= 0) return ".pdf";
            if (device.IndexOf("PNG", StringComparison.OrdinalIgnoreCase) >= 0) return ".png";
            return ".plt";
        }

        internal static Point2d PaperSize(string media)
        {
            var m = Regex.Match(media ?? string.Empty, @"\((\d+(?:\.\d+)?)_x_(\d+(?:\.\d+)?)_MM\)");
            if (!m.Success) return new Point2d(279.4, 215.9);
            return new Point2d(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
        }
    }
}
