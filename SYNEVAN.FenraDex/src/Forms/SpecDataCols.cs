/*
 * Holds one column-name constant equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class SpecDataCols
    {
        public const string NAMEABBR = "NAMEABBR";
    }
}
