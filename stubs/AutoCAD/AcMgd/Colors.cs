// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.Colors): colours by index (ACI) or true colour.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195
    }

    public sealed class Color
    {
        private static readonly string[] s_Names = { "ByBlock", "red", "yellow", "green", "cyan", "blue", "magenta", "white" };

        private Color(ColorMethod method, short index, System.Drawing.Color value)
        {
            ColorMethod = method;
            ColorIndex = index;
            ColorValue = value;
        }

        public ColorMethod ColorMethod { get; private set; }

        /// <summary>The colour index; for a true colour the nearest index.</summary>
        public short ColorIndex { get; private set; }

        public System.Drawing.Color ColorValue { get; private set; }

        public string ColorNameForDisplay
        {
            get
            {
                if (ColorMethod == ColorMethod.ByColor) return string.Format("{0},{1},{2}", ColorValue.R, ColorValue.G, ColorValue.B);
                if (ColorIndex == 256) return "ByLayer";
                return ColorIndex >= 0 && ColorIndex < s_Names.Length ? s_Names[ColorIndex] : ColorIndex.ToString();
            }
        }

        /// <summary>
        /// The method argument is ignored in this stub, so every result is ByAci. The AutoCAD API
        /// uses it: FromColorIndex(ColorMethod.ByLayer, 256) gives a ByLayer colour there, while
        /// here it gives ByAci index 256, which AciToRgb turns into black.
        /// </summary>
        public static Color FromColorIndex(ColorMethod method, short index)
        {
            return new Color(ColorMethod.ByAci, index, AciToRgb(index));
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            var value = System.Drawing.Color.FromArgb(r, g, b);
            short best = 7;
            int bestDist = int.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var c = AciToRgb(i);
                int d = (c.R - r) * (c.R - r) + (c.G - g) * (c.G - g) + (c.B - b) * (c.B - b);
                if (d < bestDist) { bestDist = d; best = i; }
            }
            return new Color(ColorMethod.ByColor, best, value);
        }

        /// <summary>Index colours: 1-9 the standard ones, 10-249 a hue wheel in 24 steps of 15° with 10 shades, 250-255 greys.</summary>
        internal static System.Drawing.Color AciToRgb(int index)
        {
            switch (index)
            {
                case 1: return System.Drawing.Color.FromArgb(255, 0, 0);
                case 2: return System.Drawing.Color.FromArgb(255, 255, 0);
                case 3: return System.Drawing.Color.FromArgb(0, 255, 0);
                case 4: return System.Drawing.Color.FromArgb(0, 255, 255);
                case 5: return System.Drawing.Color.FromArgb(0, 0, 255);
                case 6: return System.Drawing.Color.FromArgb(255, 0, 255);
                case 7: return System.Drawing.Color.FromArgb(255, 255, 255);
                case 8: return System.Drawing.Color.FromArgb(128, 128, 128);
                case 9: return System.Drawing.Color.FromArgb(192, 192, 192);
            }
            if (index >= 250 && index <= 255)
            {
                int g = 51 + (index - 250) * 40;
                return System.Drawing.Color.FromArgb(g, g, g);
            }
            if (index < 10 || index > 249) return System.Drawing.Color.Black;
            double hue = ((index - 10) / 10) * 15.0;
            int shade = index % 10;
            double value = new[] { 1.0, 1.0, 0.8, 0.8, 0.6, 0.6, 0.5, 0.5, 0.3, 0.3 }[shade];
            double sat = shade % 2 == 0 ? 1.0 : 0.5;
            double c = value * sat, x = c * (1 - Math.Abs((hue / 60.0) % 2 - 1)), m = value - c;
            double r = 0, gg = 0, b = 0;
            if (hue < 60) { r = c; gg = x; } else if (hue < 120) { r = x; gg = c; } else if (hue < 180) { gg = c; b = x; }
            else if (hue < 240) { gg = x; b = c; } else if (hue < 300) { r = x; b = c; } else { r = c; b = x; }
            return System.Drawing.Color.FromArgb((int)((r + m) * 255), (int)((gg + m) * 255), (int)((b + m) * 255));
        }
    }
}
