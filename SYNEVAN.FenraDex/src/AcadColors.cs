/*
 * Converts between AutoCAD colors, System.Drawing colors and a comma-separated text form, and
 * fills a layer table's "Display" column with a color label. The static constructor caches the ACI
 * colors for indexes 0 to 255, and both index lookup and RGB matching read from that cache.
 * GetAcadColorStr writes "A,R,G,B,index", which GetAcadColor(string) parses back, preferring the
 * index when it is present.
 */
using System;
using System.Data;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;

namespace SYNEVAN.FenraDex {
    /// <summary>
    /// Description of AcadColors.
    /// </summary>
    public class AcadColors {
        public static short s_min_index = 0;
        public static short s_max_index = 255;

        /// <summary>
        /// Cache of ACI colors keyed by index, filled once by the static constructor and only read
        /// afterwards.
        /// </summary>
        private static System.Collections.Generic.Dictionary<short, Color> m_colorIndex2AcadColorDic;

        static AcadColors() {
            m_colorIndex2AcadColorDic = new System.Collections.Generic.Dictionary<short, Color>();
            for (short i = s_min_index; i <= s_max_index; i++) {
                m_colorIndex2AcadColorDic[i] = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, i);
            }
        }

        /// <summary>
        /// Scans indexes from low to high and returns the first cached ACI color with the same R, G
        /// and B, so the lowest matching index wins. Alpha is ignored. If nothing matches, it
        /// builds a true color from the RGB values.
        /// </summary>
        private static Autodesk.AutoCAD.Colors.Color _GetAcadColor(byte a, byte r, byte g, byte b) {
            for (short i = s_min_index; i <= s_max_index; i++) {
                Color acadColor2;
                acadColor2 = m_colorIndex2AcadColorDic[i];
                if (acadColor2.ColorValue.R == r && acadColor2.ColorValue.G == g && acadColor2.ColorValue.B == b)
                    return acadColor2;
            }
            return Color.FromRgb(r, g, b);
        }

        public static string GetAcadColorStr(Autodesk.AutoCAD.Colors.Color acadColor) {
            if (acadColor == null)
                return null;
            else
                return string.Format("{0},{1},{2},{3},{4}", acadColor.ColorValue.A, acadColor.ColorValue.R, acadColor.ColorValue.G, acadColor.ColorValue.B, acadColor.ColorIndex);
        }

        /// <summary>
        /// Falls back to ACI 7 for null, empty, fewer than four fields, or more than five.
        /// Non-numeric fields throw from Convert, and an index outside 0 to 255 throws from the
        /// dictionary lookup.
        /// </summary>
        public static Autodesk.AutoCAD.Colors.Color GetAcadColor(string acadColorStr) {
            var acadColor = GetAcadColor((short)7);
            if (!string.IsNullOrEmpty(acadColorStr)) {
                var f = acadColorStr.Split(',');
                if (f.Length >= 4) {
                    var c = System.Drawing.Color.FromArgb(Convert.ToInt32(f[0]), Convert.ToInt32(f[1]), Convert.ToInt32(f[2]), Convert.ToInt32(f[3]));
                    // Four fields, or five with an empty last field, are matched by RGB. A
                    // non-empty fifth field is used directly as the index, so "255,255,0,0,3"
                    // yields ACI 3 whatever the RGB.
                    if (f.Length == 4)
                        acadColor = AcadColors.GetAcadColor(c);
                    else if (f.Length == 5) {
                        if (string.IsNullOrEmpty(f[4])) {
                            acadColor = AcadColors.GetAcadColor(c);
                        } else {
                            short colorIndex = Convert.ToInt16(f[4]);
                            acadColor = AcadColors.GetAcadColor(colorIndex);
                        }
                    }
                }
            }
            return acadColor;
        }

        public static Autodesk.AutoCAD.Colors.Color GetAcadColor(System.Drawing.Color color) {
            return _GetAcadColor(color.A, color.R, color.G, color.B);
        }

        public static Autodesk.AutoCAD.Colors.Color GetAcadColor(short color_index) {
            return m_colorIndex2AcadColorDic[color_index];
        }

        /// <summary>
        /// Uses the display name only when asked for and non-empty, otherwise the numeric
        /// ColorIndex.
        /// </summary>
        public static string GetColorDisplay(Autodesk.AutoCAD.Colors.Color acolor1, bool showColorName) {
            string v = null;
            if (showColorName) {
                v = acolor1.ColorNameForDisplay;
            }
            if (string.IsNullOrEmpty(v)) {
                v = acolor1.ColorIndex.ToString();
            }
            return v;
        }

        /// <summary>
        /// 依据么么AcadColor生成Display属性值
        /// </summary>
        /// <param name="drLayer"></param>
        /// <param name="showColorName">false:显示颜色号;true:显示颜色名称</param>
        public static void SetLayerColorDisplayName(System.Data.DataRow drLayer, bool showColorName) {
            if (drLayer != null && drLayer.Table.Columns.Contains("Display")) {
                // `as` yields null for DBNull or any non-Color value, so such rows keep their
                // Display value.
                Autodesk.AutoCAD.Colors.Color acolor1 = drLayer["AcadColor"] as Autodesk.AutoCAD.Colors.Color;
                if (acolor1 != null) {
                    drLayer["Display"] = GetColorDisplay(acolor1, showColorName);
                }
            }
        }

        public static void SetLayerColorDisplayName(System.Data.DataSet ds, bool showColorName) {
            // Only the first table is processed, and only when it has a "String" column. Each
            // row's own check for "Display" still applies.
            if (ds != null && ds.Tables[0].Columns.Contains("String")) {
                foreach (DataRow drLayer in ds.Tables[0].Rows) {
                    SetLayerColorDisplayName(drLayer, showColorName);
                }
            }
        }
    }
}
