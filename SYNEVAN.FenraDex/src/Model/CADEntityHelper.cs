/*
 * Holds column-name key constants, each equal to its own name, including the c_ColumnName_ prefix.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class CADEntityHelper
    {
        public const string c_ColumnName_SPGSLingjPath = "c_ColumnName_SPGSLingjPath";
        public const string c_ColumnName_SPGSPropLayerName = "c_ColumnName_SPGSPropLayerName";
        public const string c_ColumnName_SPGSRelativeLocation = "c_ColumnName_SPGSRelativeLocation";
    }
}
