// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.PlottingServices, Publishing): the plot engine writes the plot
// of each layout page to the file the caller names, as text (page settings, then one line per entity, see
// GraphicsSystem.EntityText); the progress dialog is a small window with two bars.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.PlottingServices
{
    public enum MatchingPolicy
    {
        MatchDisabled = 1,
        MatchEnabled = 2,
        MatchEnabledCustom = 3,
        MatchEnabledTmpCustom = 4
    }

    public enum PreviewEndPlotStatus
    {
        Normal = 0,
        Plot = 1,
        Cancel = 2,
        Next = 3,
        Previous = 4
    }

    [Flags]
    public enum PreviewEngineFlags
    {
        Plot = 1,
        NextSheet = 2,
        PreviousSheet = 4
    }

    public enum PlotMessageIndex
    {
        DialogTitle = 0,
        CancelJobButtonMessage = 1,
        CancelSheetButtonMessage = 2,
        SheetSetProgressCaption = 3,
        SheetProgressCaption = 4,
        SheetNameToolTip = 5,
        Status = 6,
        SheetSetName = 7
    }

    /// <summary>A plot device's configuration.</summary>
    public class PlotConfig
    {
        internal PlotConfig(string deviceName)
        {
            DeviceName = deviceName;
            IsPlotToFile = !string.Equals(deviceName, PlotDevices.NoDevice, StringComparison.OrdinalIgnoreCase);
        }

        public string DeviceName { get; private set; }

        public string DefaultFileExtension { get { return PlotDevices.Extension(DeviceName); } }

        public bool IsPlotToFile { get; set; }
    }

    public static class PlotConfigManager
    {
        private static PlotConfig s_Current = new PlotConfig(PlotDevices.Devices[1]);

        public static PlotConfig CurrentConfig { get { return s_Current; } }

        public static PlotConfig SetCurrentConfig(string deviceName)
        {
            s_Current = new PlotConfig(deviceName);
            return s_Current;
        }
    }

    public class PlotInfo
    {
        public ObjectId Layout { get; set; }
        public PlotSettings OverrideSettings { get; set; }
        public PlotConfig ValidatedConfig { get; internal set; }

        /// <summary>The settings the plot uses: the override, else the layout's own.</summary>
        internal PlotSettings Settings
        {
            get { return OverrideSettings ?? (Layout.IsNull ? null : Layout.GetObject(OpenMode.ForRead) as PlotSettings); }
        }
    }

    public class PlotInfoValidator
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; }

        public void Validate(PlotInfo info)
        {
            // MediaMatchingPolicy is ignored here and no paper size is matched, unlike AutoCAD,
            // where the validator uses it to fit the media; the validated device is only the
            // settings' configuration name, or a fixed default when there are no settings.
            if (info.Layout.IsNull || !(info.Layout.GetObject(OpenMode.ForRead) is Layout))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "PlotInfo.Layout is not a layout");
            var ps = info.Settings;
            info.ValidatedConfig = new PlotConfig(ps == null ? PlotDevices.Devices[1] : ps.PlotConfigurationName);
        }
    }

    public class PlotPageInfo { }

    public class PreviewEndPlotInfo
    {
        public PreviewEndPlotStatus Status { get; internal set; }
    }

    public static class PlotFactory
    {
        public static PlotEngine CreatePublishEngine() { return new PlotEngine(false); }

        /// <summary>
        /// The flags are ignored here, unlike AutoCAD, where they choose which buttons (plot, next
        /// sheet, previous sheet) the preview window offers; this engine opens no preview window
        /// and, at EndDocument, writes no file.
        /// </summary>
        public static PlotEngine CreatePreviewEngine(int flags) { return new PlotEngine(true); }
    }

    /// <summary>
    /// Collects the pages of one plot document and writes them, as text, to the named file at EndDocument.
    /// A plot that is not to a file goes to the spool folder (temp/acad-plots).
    /// </summary>
    public class PlotEngine
    {
        private readonly bool m_preview;
        private PlotProgressDialog m_dialog;
        private PlotInfo m_info;
        private string m_document, m_fileName;
        private bool m_toFile;
        private int m_copies;
        private readonly StringBuilder m_output = new StringBuilder();

        internal PlotEngine(bool preview) { m_preview = preview; }

        /// <summary>The file the last document went to.</summary>
        internal string LastFile { get; private set; }

        public void BeginPlot(PlotProgressDialog plotProgressDialog, object parameters)
        {
            m_dialog = plotProgressDialog;
            m_output.Clear();
        }

        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            m_info = plotInfo;
            m_document = documentName;
            m_copies = copies;
            m_toFile = plotToFile;
            m_fileName = fileName;
            m_output.AppendLine("PLOT " + documentName + " copies=" + copies);
        }

        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters)
        {
            m_info = plotInfo;
            var layout = plotInfo.Layout.GetObject(OpenMode.ForRead) as Layout;
            var ps = plotInfo.Settings;
            m_output.AppendLine("PAGE " + (layout == null ? "?" : layout.LayoutName) + (ps == null ? "" : " " + ps.DescribeSettings()));
        }

        /// <summary>
        /// Nothing is drawn here: each visible entity whose layer is on, thawed and plottable is
        /// written as one text line. For a window plot, an entity whose extents touch the window is
        /// listed whole rather than clipped as AutoCAD does, and one whose extents cannot be read
        /// is left out.
        /// </summary>
        public void BeginGenerateGraphics(object parameters)
        {
            var layout = m_info.Layout.GetObject(OpenMode.ForRead) as Layout;
            if (layout == null) return;
            var btr = layout.BlockTableRecordId.GetObject(OpenMode.ForRead) as BlockTableRecord;
            var ps = m_info.Settings;
            Extents3d? window = null;
            if (ps != null && ps.PlotType == PlotType.Window)
            {
                var w = ps.PlotWindowArea;
                window = new Extents3d(new Geometry.Point3d(w.MinPoint.X, w.MinPoint.Y, 0), new Geometry.Point3d(w.MaxPoint.X, w.MaxPoint.Y, 0));
            }
            foreach (var e in btr.Entities)
            {
                if (!e.Visible) continue;
                var layer = e.Database.LayerTable.Find(e.Layer) as LayerTableRecord;
                if (layer != null && (layer.IsOff || layer.IsFrozen || !layer.IsPlottable)) continue;
                if (window.HasValue)
                {
                    Extents3d x;
                    try { x = e.GeometricExtents; } catch (System.Exception) { continue; }
                    if (!x.Intersects(window.Value)) continue;
                }
                m_output.AppendLine("  " + GraphicsSystem.EntityText.Of(e));
            }
        }

        public void EndGenerateGraphics(object parameters) { }

        public void EndPage(object parameters)
        {
            var info = parameters as PreviewEndPlotInfo;
            // The status is fixed here (Plot for a preview engine, Normal otherwise), while in
            // AutoCAD it reports how the user closed the preview.
            if (info != null) info.Status = m_preview ? PreviewEndPlotStatus.Plot : PreviewEndPlotStatus.Normal;
        }

        public void EndDocument(object parameters)
        {
            if (m_preview) return;
            LastFile = Publishing.PlotSpool.Write(m_toFile ? m_fileName : null, m_document, m_output.ToString());
        }

        public void EndPlot(object parameters)
        {
            m_dialog = null;
        }

        public void Destroy() { m_output.Clear(); }
    }

    /// <summary>The plot progress window: a caption, a sheet bar and a plot bar.</summary>
    public class PlotProgressDialog : IDisposable
    {
        private readonly Dictionary<PlotMessageIndex, string> m_messages = new Dictionary<PlotMessageIndex, string>();
        private Form m_form;
        private ProgressBar m_sheetBar, m_plotBar;
        private Label m_label;
        private int m_plotPos, m_sheetPos;

        /// <summary>
        /// isPreview, numberOfSheets and showCancelSheetButton are ignored here, while AutoCAD uses
        /// them to set up the dialog; this window never shows any cancel button.
        /// </summary>
        public PlotProgressDialog(bool isPreview, int numberOfSheets, bool showCancelSheetButton)
        {
            IsVisible = true;
            LowerPlotProgressRange = LowerSheetProgressRange = 0;
            UpperPlotProgressRange = UpperSheetProgressRange = 100;
        }

        public bool IsVisible { get; set; }
        public int LowerPlotProgressRange { get; set; }
        public int UpperPlotProgressRange { get; set; }
        public int LowerSheetProgressRange { get; set; }
        public int UpperSheetProgressRange { get; set; }

        public int PlotProgressPos
        {
            get { return m_plotPos; }
            set { m_plotPos = value; Show(); }
        }

        public int SheetProgressPos
        {
            get { return m_sheetPos; }
            set { m_sheetPos = value; Show(); }
        }

        public void set_PlotMsgString(PlotMessageIndex index, string message)
        {
            m_messages[index] = message;
            Show();
        }

        public void OnBeginPlot() { if (IsVisible) Create(); }

        public void OnBeginSheet() { Show(); }

        public void OnEndSheet() { m_sheetPos = UpperSheetProgressRange; Show(); }

        public void OnEndPlot()
        {
            if (m_form != null) m_form.Hide();
        }

        private void Create()
        {
            if (m_form != null) return;
            m_form = new Form { Width = 420, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false };
            m_label = new Label { Left = 10, Top = 10, Width = 390, Height = 20 };
            m_sheetBar = new ProgressBar { Left = 10, Top = 40, Width = 390, Height = 20 };
            m_plotBar = new ProgressBar { Left = 10, Top = 70, Width = 390, Height = 20 };
            m_form.Controls.AddRange(new Control[] { m_label, m_sheetBar, m_plotBar });
            m_form.Show();
            Show();
        }

        private static int Clamp(int v, int lo, int hi) { return Math.Max(lo, Math.Min(Math.Max(lo, hi), v)); }

        private void Show()
        {
            if (m_form == null || m_form.IsDisposed) return;
            string title, caption;
            m_form.Text = m_messages.TryGetValue(PlotMessageIndex.DialogTitle, out title) ? title : "Plot";
            m_label.Text = m_messages.TryGetValue(PlotMessageIndex.SheetProgressCaption, out caption) ? caption : string.Empty;
            m_sheetBar.Minimum = LowerSheetProgressRange;
            m_sheetBar.Maximum = Math.Max(LowerSheetProgressRange, UpperSheetProgressRange);
            m_sheetBar.Value = Clamp(m_sheetPos, m_sheetBar.Minimum, m_sheetBar.Maximum);
            m_plotBar.Minimum = LowerPlotProgressRange;
            m_plotBar.Maximum = Math.Max(LowerPlotProgressRange, UpperPlotProgressRange);
            m_plotBar.Value = Clamp(m_plotPos, m_plotBar.Minimum, m_plotBar.Maximum);
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (m_form != null) { m_form.Close(); m_form.Dispose(); m_form = null; }
        }
    }
}

namespace Autodesk.AutoCAD.Publishing
{
    /// <summary>Where plots go: the named file, or (plot to a device) a file in the spool folder temp/acad-plots.</summary>
    internal static class PlotSpool
    {
        internal static string Write(string fileName, string documentName, string text)
        {
            string file = fileName;
            if (string.IsNullOrEmpty(file))
            {
                string dir = Path.Combine(Path.GetTempPath(), "acad-plots");
                file = Path.Combine(dir, Path.GetFileNameWithoutExtension(documentName ?? "plot") + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".plt");
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllText(file, text, new UTF8Encoding(false));
            return file;
        }
    }
}
