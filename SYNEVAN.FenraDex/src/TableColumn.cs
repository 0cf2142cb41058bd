/*
 * Holds two column names, HasWmodify and User_ID, each equal to its text.
 */
namespace SYNEVAN.FenraDex
{
    public static class TableColumn
    {
        public const string HasWmodify = "HasWmodify";
        public const string User_ID = "User_ID";
    }
}
