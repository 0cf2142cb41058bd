/*
 * Holds one setting key constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class BIMData
    {
        public const string EndProductFolderName = "EndProductFolderName";
    }
}
