/*
 * Holds one ordering key constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMOrder
    {
        public const string FileOrder = "FileOrder";
    }
}
