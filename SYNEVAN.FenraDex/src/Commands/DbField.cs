/*
 * Holds the column-name constant ID, whose value is "ID".
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class DbField
    {
        public const string ID = "ID";
    }
}
