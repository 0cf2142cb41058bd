/*
 * Holds one return-value key whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class DRAWINGSCATALOG
    {
        public const string RET_SHEET_ORDER = "RET_SHEET_ORDER";
    }
}
