/*
 * Holds the design-column and document-type constants, each equal to its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMProjectDesignLibrary
    {
        public const string DBColumn_ColumnDesign = "DBColumn_ColumnDesign";
        public const string DocumentType_CW = "DocumentType_CW";
    }
}
