/*
 * Nests one tag constant, DeleteShortcut, inside CommandItems.Tag.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class CommandItems
    {
        public static class Tag
        {
            public const string DeleteShortcut = "DeleteShortcut";
        }
    }
}
