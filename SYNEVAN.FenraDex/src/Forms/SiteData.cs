/*
 * Holds key constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class SiteData
    {
        public const string ProjType = "ProjType";
        public const string TSType_SheetData = "TSType_SheetData";
    }
}
