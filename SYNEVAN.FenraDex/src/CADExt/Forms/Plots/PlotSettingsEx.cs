/*
 * Holds a detached copy of a layout's plot settings so a print form can change device, paper,
 * style sheet, area, rotation, units and scale without touching the layout until
 * UpdatePlotSettings copies it back. Most setters go through PlotSettingsValidator. Changing the
 * device refreshes the validator's lists, so the media list reflects a device only after it is
 * set. Rotation and custom scale are kept in fields and recombined into the validator on each
 * change. Several properties are plain aliases of others, and an implicit conversion passes the
 * inner PlotSettings to code that expects one.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;

namespace SYNEVAN.FenraDex.CADExt.Forms.Plots
{
    /// <summary>
    /// 布局打印设置的包装：从布局复制出一份 PlotSettings，各项设置经 PlotSettingsValidator 写入，
    /// UpdatePlotSettings 再写回布局。可直接当作 PlotSettings 交给打印引擎。
    /// </summary>
    public class PlotSettingsEx
    {
        /// <summary>
        /// 打印比例下拉表中的“布满图纸”
        /// </summary>
        private const string c_ScaleToFit = "布满图纸";
        /// <summary>
        /// Entries after the first are parsed as numerator:denominator by StdScaleTypeLocal.
        /// </summary>
        private static readonly string[] s_StdScales = { c_ScaleToFit, "1:1", "1:2", "1:5", "1:10", "1:20", "1:50", "1:100", "1:200", "1:500", "1:1000" };
        /// <summary>
        /// The order is relied on: PlotPaperUnitsLocal maps indexes 0, 1 and 2 to inches,
        /// millimetres and pixels.
        /// </summary>
        private static readonly string[] s_PaperUnits = { "英寸", "毫米", "像素" };

        private PlotSettings m_PlotSettings;
        private PlotSettingsValidator m_Validator;
        /// <summary>
        /// The two orientation flags are combined into one PlotRotation by SetPlotRotation.
        /// </summary>
        private bool m_PlotHorizontal;
        private bool m_PlotReverse;
        /// <summary>
        /// The custom scale parts start at 1:1 and are not read from the layout's own custom scale.
        /// </summary>
        private double m_Numerator = 1;
        private double m_Denominator = 1;
        /// <summary>
        /// This starts as the fit label whatever scale the layout actually uses.
        /// </summary>
        private string m_StdScaleType = c_ScaleToFit;

        public PlotSettingsEx(Layout layout)
        {
            // A new PlotSettings of the same model or layout kind receives the copy, so edits stay
            // off the layout.
            m_PlotSettings = new PlotSettings(layout.ModelType);
            m_PlotSettings.CopyFrom(layout);
            m_Validator = PlotSettingsValidator.Current;
            // The lists are refreshed for the copied device before any getter reads them.
            m_Validator.RefreshLists(m_PlotSettings);
            // Worked example: 270 degrees gives horizontal and reverse both true, 90 gives
            // horizontal only, 180 gives reverse only, and 0 gives neither.
            m_PlotHorizontal = m_PlotSettings.PlotRotation == PlotRotation.Degrees090 || m_PlotSettings.PlotRotation == PlotRotation.Degrees270;
            m_PlotReverse = m_PlotSettings.PlotRotation == PlotRotation.Degrees180 || m_PlotSettings.PlotRotation == PlotRotation.Degrees270;
        }

        public static implicit operator PlotSettings(PlotSettingsEx plotSettings)
        {
            // A null wrapper converts to null.
            return plotSettings == null ? null : plotSettings.m_PlotSettings;
        }

        /// <summary>
        /// 媒体下拉项：本地名与规范名不同时写成“本地名|规范名”，以便由选中项找回规范名
        /// </summary>
        public static string CreateNewLocalMediaName(string localMediaName, string canonicalMediaName)
        {
            // Example: local "A4" with canonical "ISO_A4" gives "A4|ISO_A4". Names that are equal
            // ignoring case, or an empty canonical name, give the local name unchanged. The
            // LocalMediaName setter splits the result back apart.
            if (string.IsNullOrEmpty(canonicalMediaName) || string.Equals(localMediaName, canonicalMediaName, StringComparison.OrdinalIgnoreCase))
                return localMediaName;
            return localMediaName + "|" + canonicalMediaName;
        }

        #region 设备、图纸、样式表
        public List<string> DeviceList
        {
            // A new list is built on each read, so changing it does not affect the validator.
            get { return new List<string>(ToArray(m_Validator.GetPlotDeviceList())); }
        }

        public string PlotConfigurationName
        {
            get { return m_PlotSettings.PlotConfigurationName; }
            set
            {
                m_Validator.SetPlotConfigurationName(m_PlotSettings, value, null);
                // After the device changes, the lists are refreshed so MediaList and the style
                // sheet list follow the new device.
                m_Validator.RefreshLists(m_PlotSettings);
            }
        }

        public string DeviceName
        {
            get { return PlotConfigurationName; }
            set { PlotConfigurationName = value; }
        }

        /// <summary>
        /// 当前设备的图纸（本地名）
        /// </summary>
        public List<string> MediaList
        {
            get
            {
                List<string> list = new List<string>();
                // Each canonical name is turned into its local display name, in the validator's
                // order.
                foreach (string canonical in ToArray(m_Validator.GetCanonicalMediaNameList(m_PlotSettings)))
                {
                    list.Add(m_Validator.GetLocaleMediaName(m_PlotSettings, canonical));
                }
                return list;
            }
        }

        public string LocalMediaName
        {
            get { return m_Validator.GetLocaleMediaName(m_PlotSettings, m_PlotSettings.CanonicalMediaName); }
            set
            {
                string canonicalName = null;
                // A '|' marks a name built by CreateNewLocalMediaName, and the text after the
                // first '|' is used as the canonical name.
                int n = value == null ? -1 : value.IndexOf('|');
                if (n >= 0)
                {
                    canonicalName = value.Substring(n + 1);
                }
                else
                {
                    // Otherwise, each media entry's local name or canonical name is compared with
                    // the value, ignoring case, and the first entry that matches either one wins.
                    foreach (string canonical in ToArray(m_Validator.GetCanonicalMediaNameList(m_PlotSettings)))
                    {
                        if (string.Equals(m_Validator.GetLocaleMediaName(m_PlotSettings, canonical), value, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(canonical, value, StringComparison.OrdinalIgnoreCase))
                        {
                            canonicalName = canonical;
                            break;
                        }
                    }
                }
                // A null value or a name that matches nothing leaves the current media unchanged
                // and raises no error.
                if (canonicalName != null)
                {
                    m_Validator.SetCanonicalMediaName(m_PlotSettings, canonicalName);
                }
            }
        }

        public string MediaName
        {
            get { return LocalMediaName; }
            set { LocalMediaName = value; }
        }

        /// <summary>
        /// 颜色相关打印样式表（*.ctb）
        /// </summary>
        public List<string> ColorDependentPlotStyles
        {
            get
            {
                List<string> list = new List<string>();
                foreach (string styleSheet in ToArray(m_Validator.GetPlotStyleSheetList()))
                {
                    // Only names ending in .ctb are kept, compared ignoring case.
                    if (styleSheet.EndsWith(".ctb", StringComparison.OrdinalIgnoreCase)) list.Add(styleSheet);
                }
                return list;
            }
        }

        public string CurrentStyleSheet
        {
            get { return m_PlotSettings.CurrentStyleSheet; }
            set { m_Validator.SetCurrentStyleSheet(m_PlotSettings, value); }
        }

        public string StyleSheet
        {
            get { return CurrentStyleSheet; }
            set { CurrentStyleSheet = value; }
        }

        public bool PlotPlotStyles
        {
            get { return m_PlotSettings.PlotPlotStyles; }
            // This property and Lwt write to PlotSettings directly, not through the validator.
            set { m_PlotSettings.PlotPlotStyles = value; }
        }

        /// <summary>
        /// 打印对象线宽
        /// </summary>
        public bool Lwt
        {
            get { return m_PlotSettings.PrintLineweights; }
            set { m_PlotSettings.PrintLineweights = value; }
        }

        /// <summary>
        /// 以多段线修正重生成后的线条（打印窗体的选项）
        /// </summary>
        public bool IsFixRegenLinesByNGPolyline { get; set; }

        public Point2d PlotPaperSize
        {
            get { return m_PlotSettings.PlotPaperSize; }
        }

        public PlotConfig GetCurrentConfig()
        {
            // The named device becomes PlotConfigManager's current config as a side effect, so
            // every read of IsPlotToFile does the same.
            return PlotConfigManager.SetCurrentConfig(m_PlotSettings.PlotConfigurationName);
        }

        public bool IsPlotToFile
        {
            get { return GetCurrentConfig().IsPlotToFile; }
        }
        #endregion

        #region 打印区域、方向
        public PlotType PlotType
        {
            get { return m_PlotSettings.PlotType; }
            set { m_Validator.SetPlotType(m_PlotSettings, value); }
        }

        /// <summary>
        /// 按图形范围打印
        /// </summary>
        public bool PlotExtent
        {
            get { return m_PlotSettings.PlotType == PlotType.Extents; }
            set
            {
                // Setting false matters only when the type is Extents, which then falls back to
                // Layout; other plot types are left alone.
                if (value)
                    m_Validator.SetPlotType(m_PlotSettings, PlotType.Extents);
                else if (m_PlotSettings.PlotType == PlotType.Extents)
                    m_Validator.SetPlotType(m_PlotSettings, PlotType.Layout);
            }
        }

        public Extents2d PlotWindowArea
        {
            get { return m_PlotSettings.PlotWindowArea; }
            set { m_Validator.SetPlotWindowArea(m_PlotSettings, value); }
        }

        public bool PlotCentered
        {
            get { return m_PlotSettings.PlotCentered; }
            set { m_Validator.SetPlotCentered(m_PlotSettings, value); }
        }

        /// <summary>
        /// 横向打印
        /// </summary>
        public bool PlotHorizontal
        {
            get { return m_PlotHorizontal; }
            set
            {
                m_PlotHorizontal = value;
                SetPlotRotation();
            }
        }

        /// <summary>
        /// 上下颠倒打印
        /// </summary>
        public bool PlotReverse
        {
            get { return m_PlotReverse; }
            set
            {
                m_PlotReverse = value;
                SetPlotRotation();
            }
        }

        private void SetPlotRotation()
        {
            // Horizontal and reverse together give 270 degrees, horizontal alone gives 90, reverse
            // alone gives 180, and neither gives 0.
            PlotRotation rotation = m_PlotHorizontal
                ? (m_PlotReverse ? PlotRotation.Degrees270 : PlotRotation.Degrees090)
                : (m_PlotReverse ? PlotRotation.Degrees180 : PlotRotation.Degrees000);
            m_Validator.SetPlotRotation(m_PlotSettings, rotation);
        }
        #endregion

        #region 单位、比例
        public List<string> PlotUnitList
        {
            // A new list is built on each read.
            get { return new List<string>(s_PaperUnits); }
        }

        public PlotPaperUnit PlotPaperUnits
        {
            get { return m_PlotSettings.PlotPaperUnits; }
            set { m_Validator.SetPlotPaperUnits(m_PlotSettings, value); }
        }

        /// <summary>
        /// 图纸单位的中文名：英寸、毫米、像素
        /// </summary>
        public string PlotPaperUnitsLocal
        {
            get
            {
                // Any unit other than inches or millimetres is reported as the third label.
                switch (m_PlotSettings.PlotPaperUnits)
                {
                    case PlotPaperUnit.Inches: return s_PaperUnits[0];
                    case PlotPaperUnit.Millimeters: return s_PaperUnits[1];
                    default: return s_PaperUnits[2];
                }
            }
            set
            {
                // A label outside the three leaves the unit unchanged.
                if (value == s_PaperUnits[0]) PlotPaperUnits = PlotPaperUnit.Inches;
                else if (value == s_PaperUnits[1]) PlotPaperUnits = PlotPaperUnit.Millimeters;
                else if (value == s_PaperUnits[2]) PlotPaperUnits = PlotPaperUnit.Pixels;
            }
        }

        public bool UseStandardScale
        {
            get { return m_PlotSettings.UseStandardScale; }
            set { m_Validator.SetUseStandardScale(m_PlotSettings, value); }
        }

        public List<string> StdScaleTypeList2
        {
            get { return new List<string>(s_StdScales); }
        }

        /// <summary>
        /// 打印比例：“布满图纸”或“a:b”（a 个图纸单位 = b 个图形单位）
        /// </summary>
        public string StdScaleTypeLocal
        {
            get { return m_StdScaleType; }
            set
            {
                // A null or empty value changes neither the label nor the settings.
                if (string.IsNullOrEmpty(value)) return;
                // The label is stored before parsing, so an unparsable value such as "abc" is
                // still returned by the getter while the settings keep their old scale.
                m_StdScaleType = value;
                if (value == c_ScaleToFit)
                {
                    m_Validator.SetUseStandardScale(m_PlotSettings, true);
                    m_Validator.SetStdScaleType(m_PlotSettings, StdScaleType.ScaleToFit);
                    return;
                }
                // Example: "1:50" splits into 1 and 50, which are stored and applied as a custom
                // 1:50 scale. "1:2:3" has three parts and applies nothing.
                string[] parts = value.Split(':');
                double numerator, denominator;
                if (parts.Length == 2 && double.TryParse(parts[0], out numerator) && double.TryParse(parts[1], out denominator))
                {
                    m_Numerator = numerator;
                    m_Denominator = denominator;
                    SetCustomScale();
                }
            }
        }

        public string StdScaleTypeStr
        {
            get { return StdScaleTypeLocal; }
            set { StdScaleTypeLocal = value; }
        }

        /// <summary>
        /// 自定义比例的图纸单位数
        /// </summary>
        public double Numerator
        {
            get { return m_Numerator; }
            set
            {
                // The StdScaleTypeLocal label is not updated here. Setting both parts one after
                // the other applies the in-between ratio first.
                m_Numerator = value;
                SetCustomScale();
            }
        }

        /// <summary>
        /// 自定义比例的图形单位数
        /// </summary>
        public double Denominator
        {
            get { return m_Denominator; }
            set
            {
                m_Denominator = value;
                SetCustomScale();
            }
        }

        public double PageScale
        {
            // PageScale and UserScale are aliases for Numerator and Denominator.
            get { return Numerator; }
            set { Numerator = value; }
        }

        public double UserScale
        {
            get { return Denominator; }
            set { Denominator = value; }
        }

        private void SetCustomScale()
        {
            // If either part is zero or negative, nothing is applied, and the previous scale stays
            // while the field keeps the rejected value.
            if (m_Numerator <= 0 || m_Denominator <= 0) return;
            // Standard scale is turned off before the custom ratio is applied.
            m_Validator.SetUseStandardScale(m_PlotSettings, false);
            m_Validator.SetCustomPrintScale(m_PlotSettings, new CustomScale(m_Numerator, m_Denominator));
        }
        #endregion

        /// <summary>
        /// 把设置写回布局
        /// </summary>
        public void UpdatePlotSettings(ObjectId layoutId)
        {
            // layoutId must refer to a Layout, which is opened for write in a transaction on that
            // layout's own database.
            using (Transaction tr = layoutId.Database.TransactionManager.StartTransaction())
            {
                Layout layout = tr.GetObject(layoutId, OpenMode.ForWrite) as Layout;
                // The whole edited copy is written, so every change made through this wrapper
                // reaches the layout at once.
                layout.CopyFrom(m_PlotSettings);
                tr.Commit();
            }
        }

        private static string[] ToArray(System.Collections.Specialized.StringCollection list)
        {
            // A null collection gives an empty array, so callers can loop without a null check.
            string[] array = new string[list == null ? 0 : list.Count];
            if (list != null) list.CopyTo(array, 0);
            return array;
        }
    }
}
