/*
 * Holds one settings tag constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMSettings
    {
        public const string PrjMultiTabTag = "PrjMultiTabTag";
    }
}
