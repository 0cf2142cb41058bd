/*
 * Holds one key constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class UpdateExist
    {
        public const string TEMP_DIRECTORY_PATH = "TEMP_DIRECTORY_PATH";
    }
}
