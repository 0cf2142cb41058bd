/*
 * Two block attribute property keys, each equal to its name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class BlockAttributeProperties
    {
        public const string APOINT = "APOINT";
        public const string FONTNAME = "FONTNAME";
    }
}
