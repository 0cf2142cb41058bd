/*
 * Holds one string constant whose value is its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class OracleTabColumn
    {
        public const string VIEW_NAME = "VIEW_NAME";
    }
}
