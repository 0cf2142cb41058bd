/*
 * Holds log action names for project and end-product export.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class CADLogHelper
    {
        public const string ExportEndProduct = "ExportEndProduct";
        public const string ExportProject = "ExportProject";
    }
}
