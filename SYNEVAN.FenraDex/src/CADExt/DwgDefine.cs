/*
 * Drawing defaults. Layer 0 and Defpoints are the built-in AutoCAD layers, and Defpoints does not
 * plot. Standard is the default text style.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class DwgDefine
    {
        public const string ColumnName_ValueField = "ColumnName_ValueField";
        public const string DefaultLayer = "0";
        public const string DefaultTextStyle = "Standard";
        public const string DimensionType_Column = "DimensionType_Column";
        public const string Dimension_Temporary = "Dimension_Temporary";
        public const string NoPlotLayer = "Defpoints";
    }
}
