/*
 * Holds file extension constants for .abk and .dwg, each with its leading dot.
 */
namespace SYNEVAN.FenraDex
{
    public static class ClsGlobal
    {
        public const string FILEEXT_ABK = ".abk";
        public const string FILEEXT_DWG = ".dwg";
    }
}
