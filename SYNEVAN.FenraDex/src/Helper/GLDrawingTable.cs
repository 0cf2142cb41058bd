/*
 * Holds column-name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Helper
{
    public static class GLDrawingTable
    {
        public const string BILL_NAME = "BILL_NAME";
        public const string TITLE = "TITLE";
    }
}
