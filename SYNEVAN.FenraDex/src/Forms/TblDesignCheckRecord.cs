/*
 * Holds two column-name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class TblDesignCheckRecord
    {
        public const string CHECK_TITLE = "CHECK_TITLE";
        public const string record_id = "record_id";
    }
}
