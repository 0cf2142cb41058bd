/*
 * Holds workflow type names, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class WFType
    {
        public const string Catalog = "Catalog";
        public const string Dynamic = "Dynamic";
        public const string File = "File";
    }
}
